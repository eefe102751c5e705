/*
 * Edits a receive parameter's formula and keeps the values derived from it up to date. When the
 * formula, the example data or the byte layout changes, it decodes the example bytes through a
 * receive-frame calculation to show a sample result. It then evaluates the formula at every
 * combination of each variable's minimum and maximum raw value to fill in the automatic max and
 * min bounds. Variable configs in SystemInput mode label the matching bits of the byte grid with
 * the variable's name. Error state is shared through Parameter: a FormulaError set by one
 * calculation blocks both calculations until the FormulaForm setter clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class ReceiveParameterViewModel : ParameterViewModel
    {
        private string formulaForm;
        /// <summary>
        /// Reads and writes straight through to Parameter.FormulaInputItem. FormulaError is cleared
        /// first because both calculations skip their work while it is set, so without this a
        /// corrected formula would never be evaluated again.
        /// </summary>
        public string FormulaForm
        {
            get { return Parameter.FormulaInputItem.Formula; }
            set
            {
                Parameter.FormulaInputItem.Formula = value;
                Parameter.FormulaError = false;
                CalculateExamplaryValue();
                NotifyPropertyChange("FormulaForm");
            }
        }

        private string exampleData;
        /// <summary>
        /// Text that StringToByteArray turns into the frame bytes for the sample calculation; while
        /// it is null the sample is not calculated.
        /// </summary>
        public string ExampleData
        {
            get { return exampleData; }
            set
            {
                exampleData = value;
                CalculateExamplaryValue();
                NotifyPropertyChange("ExampleData");
            }
        }

        private object exampleValue;
        public object ExampleValue
        {
            get { return exampleValue; }
            // Set only from CalculateExamplaryValue, to the calculated result or to float.NaN when
            // that result is null.
            private set
            {
                exampleValue = value;
                NotifyPropertyChange("ExampleValue");
            }
        }

        /// <summary>
        /// Switching this on recomputes at once; switching it off leaves the last computed
        /// Parameter.MaxValue as it is, since only automatic bounds are written.
        /// </summary>
        public bool AutomaticMaxValue
        {
            get { return Parameter.AutomaticMaxValue; }
            set
            {
                Parameter.AutomaticMaxValue = value;
                CalculateMaxAndMinValues();
                NotifyPropertyChange("AutomaticMaxValue");
            }
        }

        public bool AutomaticMinValue
        {
            get { return Parameter.AutomaticMinValue; }
            set
            {
                Parameter.AutomaticMinValue = value;
                CalculateMaxAndMinValues();
                NotifyPropertyChange("AutomaticMinValue");
            }
        }


        public ReceiveParameterViewModel(Parameter parameter)
            : base(parameter)
        {
        }

        /// <summary>
        /// Reruns the sample after the base class rebuilds the formula input from the byte grid, so
        /// ExampleValue follows edits to the bit layout.
        /// </summary>
        protected override void ConvertFromByteDataToFormulaInputItem(object sender, EventArgs e)
        {
            base.ConvertFromByteDataToFormulaInputItem(sender, e);
            CalculateExamplaryValue();
        }


        protected override void ConvertFromFormulaInputItemToVariables()
        {
            // Variables in any other mode get no view model from this loop.
            foreach (UserVariableConfig config in Parameter.FormulaInputItem.UserVariablesConfig
                .Where(x=>x.Mode==UserVariableConfig.VariableModes.SystemInput))
            {
                // An inverted or negative bit range skips the bit labelling, but the variable is
                // still added below.
                if (config.StartBit <= config.EndBit && config.StartBit >= 0 && config.EndBit >= 0)
                for (int i = config.StartBit; i <= config.EndBit; i++)
                {
                    // Bit i maps to byte i/8 and bit i%8, so StartBit 10 to EndBit 13 labels bits
                    // 2 to 5 of byte 1. Bits past the end of the grid are skipped, and only bits
                    // still at AnySign take the name, so a bit that already holds a label keeps
                    // it.
                    int currentByte = i/8;
                    int currentBit = i%8;
                    if (currentByte<dataBytes.Count
                        && dataBytes[currentByte].BitValues[currentBit].Value ==
                               DataByteValue.AnySign)
                    {
                        dataBytes[currentByte].BitValues[currentBit].Value = config.Name;
                    }
                }
                variables.Add(new VariableViewModel(variables, config));
            }       
        }

        protected override void ConvertFromFormulaInputItemToByteData()
        {
            base.ConvertFromFormulaInputItemToByteData();

            if (Parameter.FormulaInputItem.Data != null)
            {
                formulaForm = Parameter.FormulaInputItem.Formula;
            }
        }


        /// <summary>
        /// Limits the number of variables to the number of entries in VariablesName, currently two.
        /// </summary>
        protected override bool CanAddVariableExecute(object obj)
        {
            return variables.Count < VariablesName.Length;
        }

        protected override void AddVariableExecute(object obj)
        {
            string availableVariableName = null;
            // Takes the first name that no existing variable uses; with only m present, n is
            // chosen.
            for (int i = 0; i < VariablesName.Length; i++)
            {
                if (variables.FirstOrDefault(x => x.Name == VariablesName[i]) == null)
                {
                    availableVariableName = VariablesName[i];
                    break;
                }
            }

            UserVariableConfig config = Parameter.FormulaInputItem.AddVariable(availableVariableName);
            // SystemInput mode is what makes ConvertFromFormulaInputItemToVariables label this
            // variable's bits and give it a view model.
            config.Mode = UserVariableConfig.VariableModes.SystemInput;
            VariableViewModel newVariableViewModel = new VariableViewModel(variables, config);
            variables.Add(newVariableViewModel);
        }


        private void CalculateExamplaryValue()
        {
            // Skipped while a formula error is flagged, but the max/min step below runs in either
            // case.
            if (Parameter.FormulaInputItem != null && exampleData != null && !Parameter.FormulaError)
            {
                var factory = new StandardInterpreterFactoryWithVariablesConfigs();
                var calc = new FormulaReceiveFrameCalculationItem(new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                                                                  new AlnevanDataComparerFactory("%", "?"),
                                                                  factory, Parameter.FormulaInputItem);

                try
                {
                    object result = calc.CalculateValueUnconditionally(exampleData.StringToByteArray());
                    // The error comes from the interpreter factory used inside the calculation, so
                    // a formula that fails to build flags Parameter and blocks later recalculation
                    // until FormulaForm is set again.
                    Parameter.FormulaError = factory.LastCreationError;
                    Parameter.FormulaErrorMessage = factory.LastCreationErrorMessage;
                    if (result != null)
                        ExampleValue = result;
                    else ExampleValue = float.NaN;
                }
                finally
                {
                    // Disposed even when the calculation throws; the exception still propagates,
                    // and the max/min step is then not reached.
                    calc.Dispose();
                }
            }
            CalculateMaxAndMinValues();
        }

        private void CalculateMaxAndMinValues()
        {
            if (!Parameter.FormulaError)
            {
                var factory = new StandardInterpreterFactoryWithVariablesConfigs();
                // Built from the same formula, data, number system and variable configs as the
                // sample calculation.
                IInterpreter interpreter = factory.Create(
                    Parameter.FormulaInputItem.Formula, Parameter.FormulaInputItem.Data,
                    new object[] { Parameter.FormulaInputItem.NumberSystem, Parameter.FormulaInputItem.UserVariablesConfig });

                // The assignment stores the build error on Parameter and tests it in one step.
                if (!(Parameter.FormulaError = factory.LastCreationError))
                {
                    List<object> results = new List<object>();
                    CalculateFormulaValues(results, interpreter, factory.Variables.ToList(), 0);
                    if (results.Any())
                    {
                        if (Parameter.AutomaticMaxValue)
                        {
                            try
                            {
                                // Max compares the boxed results with the default comparer; any
                                // failure there or in the conversion to double sets NaN instead of
                                // throwing.
                                Parameter.MaxValue = (double) Convert.ChangeType(results.Max(), typeof (double));
                            }
                            catch
                            {
                                Parameter.MaxValue = double.NaN;
                            }
                        }
                        if (Parameter.AutomaticMinValue)
                        {
                            try
                            {
                                Parameter.MinValue = (double) Convert.ChangeType(results.Min(), typeof (double));
                            }
                            catch
                            {
                                Parameter.MinValue = double.NaN;
                            }
                        }
                    }
                }
                else
                {
                    Parameter.FormulaErrorMessage = factory.LastCreationErrorMessage;
                }
            }
        }

        /// <summary>
        /// Names handed out to new variables; the length of this array is the variable limit.
        /// </summary>
        public static readonly string[] VariablesName = {"n", "m"};
        /// <summary>
        /// Sets variable number variableNumber to its maximum in one copy of the list and to its
        /// minimum in another, then recurses into both. With k variables this gives 2^k
        /// evaluations: for n and m the formula runs for (max,max), (max,min), (min,max) and
        /// (min,min). Copying at each level keeps the two branches from overwriting each other's
        /// values. Only these corner values are evaluated.
        /// </summary>
        private void CalculateFormulaValues(List<object> values, IInterpreter interpreter,
            List<Variable> variables, int variableNumber)
        {
            if (variableNumber < variables.Count)
            {
                List<Variable> maxRanges = variables.Select(x => new Variable(x)).ToList(); 
                List<Variable> minRanges = variables.Select(x => new Variable(x)).ToList();
                CalculateMaxValueForVariable(maxRanges[variableNumber]);
                CalculateMinValueForVariable(minRanges[variableNumber]);
                CalculateFormulaValues(values, interpreter, maxRanges, variableNumber+1);
                CalculateFormulaValues(values, interpreter, minRanges, variableNumber + 1);
            }
            else
            {
                values.Add(interpreter.Calculate(variables));
            }
        }

        /// <summary>
        /// Unsigned types get 2^Lenght - 1, so a 12-bit ushort gives 4095. A ulong of 64 or more
        /// bits takes ulong.MaxValue directly, because 2^64 - 1 rounds up to 2^64 in double, which
        /// does not fit in a ulong. Signed types below full width are also capped at 2^Lenght - 1;
        /// at full width they take the type's MaxValue. Floating types take their largest finite
        /// value, and any other type keeps the value copied from the original variable.
        /// </summary>
        private void CalculateMaxValueForVariable(Variable v)
        {
            if (v.Type == typeof(byte) || v.Type == typeof(ushort) || v.Type == typeof(uint) || v.Type == typeof(ulong))
            {
                v.Value = v.Type == typeof(ulong) && v.Lenght >= 64 ? ulong.MaxValue : Convert.ChangeType(Math.Pow(2, v.Lenght) - 1, v.Type);
            }
            if (v.Type == typeof(sbyte))
            {
                v.Value = v.Lenght == 8 ? sbyte.MaxValue : (sbyte)(Math.Pow(2, v.Lenght) - 1);
            }
            if (v.Type == typeof(short))
            {
                v.Value = v.Lenght == 16 ? short.MaxValue : (short)(Math.Pow(2, v.Lenght) - 1);
            }
            if (v.Type == typeof(int))
            {
                v.Value = v.Lenght == 32 ? int.MaxValue : (int)(Math.Pow(2, v.Lenght) - 1);
            }
            if (v.Type == typeof(long))
            {
                v.Value = v.Lenght == 64 ? long.MaxValue : (long)(Math.Pow(2, v.Lenght) - 1);
            }

            if (v.Type == typeof(float))
                v.Value = float.MaxValue;
            if (v.Type == typeof(double))
            {
                v.Value = double.MaxValue;
            }
        }

        /// <summary>
        /// Mirrors the maximum: unsigned types and narrower signed fields start at 0, full-width
        /// signed types at MinValue, and floating types at their most negative finite value. Each
        /// zero is created in the variable's own type, so the boxed Value matches Type.
        /// </summary>
        private void CalculateMinValueForVariable(Variable v)
        {
            if (v.Type == typeof(byte) || v.Type == typeof(ushort) || v.Type == typeof(uint) || v.Type == typeof(ulong))
            {
                v.Value = Convert.ChangeType(0, v.Type);
            }
            if (v.Type == typeof(sbyte))
            {
                v.Value = v.Lenght == 8 ? sbyte.MinValue : (sbyte)0;
            }
            if (v.Type == typeof(short))
            {
                v.Value = v.Lenght == 16 ? short.MinValue : (short)0;
            }
            if (v.Type == typeof(int))
            {
                v.Value = v.Lenght == 32 ? int.MinValue : 0;
            }
            if (v.Type == typeof(long))
            {
                v.Value = v.Lenght == 64 ? long.MinValue : 0L;
            }

            if (v.Type == typeof(float))
                v.Value = float.MinValue;
            if (v.Type == typeof(double))
            {
                v.Value = double.MinValue;
            }
        }
    }
}
