/*
 * Computes a value from received frames: a frame whose header, data and remote flag match its
 * FormulaInputItem gives the formula's value over the variables read from the frame's data.
 * An empty header or data pattern matches any. The comparers and the interpreter are built again
 * whenever the input item changes; frames may come on another thread meanwhile.
 */
namespace Calmelia.CanSnifferFormula
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using Calmelia.CanSnifferModel;

    public class FormulaReceiveFrameCalculationItem : IDisposable, INotifyPropertyChanged
    {
        private readonly IComparerFactory headerComparerFactory;
        private readonly IComparerFactory dataComparerFactory;
        private readonly IInterpreterFactory interpreterFactory;
        private Setup setup;
        private bool disposed;

        public FormulaReceiveFrameCalculationItem(IComparerFactory headerComparerFactory, IComparerFactory dataComparerFactory,
                                                  IInterpreterFactory interpreterFactory, FormulaInputItem formulaInputItem)
        {
            this.headerComparerFactory = headerComparerFactory;
            this.dataComparerFactory = dataComparerFactory;
            this.interpreterFactory = interpreterFactory;
            FormulaInputItem = formulaInputItem;
            FormulaValueItem = new FormulaValueItem();
            FormulaInputItem.PropertyChanged += OnFormulaInputItemChanged;
            Build();
        }

        public FormulaInputItem FormulaInputItem { get; private set; }

        public FormulaValueItem FormulaValueItem { get; private set; }

        /// <summary>
        /// The frame the next CalculateValue works on.
        /// </summary>
        public FrameCanData FrameCanData { get; set; }

        /// <summary>
        /// True when FrameCanData matches and gave a value, which is then in FormulaValueItem.
        /// </summary>
        public bool CalculateValue()
        {
            var frame = FrameCanData;
            var current = setup;
            if (frame == null || current.Interpreter == null || frame.Remote != current.Remote
                || !Matches(current.Header, current.HeaderValid, frame.Header) || !Matches(current.Data, current.DataValid, frame.Data))
                return false;
            object value = Calculate(current, frame.Data);
            if (value == null)
                return false;
            FormulaValueItem.Value = value;
            return true;
        }

        /// <summary>
        /// The formula's value for data, matched or not; null when the formula has an error or
        /// a variable it uses is not in data.
        /// </summary>
        public object CalculateValueUnconditionally(byte[] data)
        {
            var current = setup;
            return current.Interpreter == null ? null : Calculate(current, data);
        }

        private static object Calculate(Setup current, byte[] data)
        {
            var variables = current.Variables.Select(x => new Variable(x) { Value = DataBits.Read(data, x) }).ToList();
            object value = current.Interpreter.Calculate(variables);
            return value is double && double.IsNaN((double)value) ? null : value;
        }

        private static bool Matches(IBytesComparer comparer, bool valid, byte[] bytes)
        {
            return valid && (comparer == null || comparer.Matches(bytes ?? new byte[0]));
        }

        private void OnFormulaInputItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(FormulaInputItem.IsUsed))
                Build();
        }

        private void Build()
        {
            var item = FormulaInputItem;
            bool binary = item.NumberSystem == NumberSystems.Binary;
            string data = binary ? item.Data : DataBits.PatternWithoutVariables(item.Data, '%');
            var built = new Setup { Remote = item.Remote, HeaderValid = true, DataValid = true };
            if (!string.IsNullOrWhiteSpace(item.Header))
                built.HeaderValid = (built.Header = headerComparerFactory.Create(item.Header.Trim(), binary)) != null;
            if (!string.IsNullOrWhiteSpace(data))
                built.DataValid = (built.Data = dataComparerFactory.Create(data.Trim(), binary)) != null;
            built.Interpreter = interpreterFactory.Create(item.Formula, item.Data, new object[] { item.NumberSystem, item.UserVariablesConfig });
            built.Variables = interpreterFactory.Variables.ToArray();
            setup = built;
        }

        /// <summary>
        /// What one state of the input item gives; replaced whole, so a frame sees one state.
        /// </summary>
        private class Setup
        {
            public IBytesComparer Header;
            public IBytesComparer Data;
            public bool HeaderValid;
            public bool DataValid;
            public bool Remote;
            public IInterpreter Interpreter;
            public Variable[] Variables;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            if (disposed)
                return;
            FormulaInputItem.PropertyChanged -= OnFormulaInputItemChanged;
            disposed = true;
        }
    }
}
