/*
 * What a formula works on: the header and data patterns a frame must match, the formula, the
 * variables and their places in the data. Header and Data are hex text (terminal and dashboard
 * formulas) or, with NumberSystem Binary (parameters), one character per bit: '0', '1' or '%' for
 * any bit, the header ending in 'b' and starting with 'l' when it has 29 bits.
 * It is saved with XmlSerializer; the variables are saved next to it by the savers.
 */
namespace Calmelia.CanSnifferFormula
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    public enum NumberSystems
    {
        Hexadecimal,
        Binary
    }

    public class FormulaInputItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Names given by AddVariable() in this order; none is a hex digit.
        /// </summary>
        private static readonly string[] DefaultNames = { "n", "m", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };

        private readonly List<UserVariableConfig> variables = new List<UserVariableConfig>();
        private string header = string.Empty;
        private string data = string.Empty;
        private string formula = string.Empty;
        private bool isUsed;
        private bool remote;
        private NumberSystems numberSystem;

        public FormulaInputItem()
        {
        }

        /// <param name="hexadecimal">True for hex header and data text (terminal and dashboard
        /// formulas), false for the bit text of parameters.</param>
        public FormulaInputItem(bool hexadecimal)
        {
            numberSystem = hexadecimal ? NumberSystems.Hexadecimal : NumberSystems.Binary;
        }

        /// <summary>
        /// A copy with copies of the variables; an empty item when source is null.
        /// </summary>
        public FormulaInputItem(FormulaInputItem source)
        {
            if (source == null)
                return;
            header = source.header;
            data = source.data;
            formula = source.formula;
            isUsed = source.isUsed;
            remote = source.remote;
            numberSystem = source.numberSystem;
            foreach (var variable in source.variables)
                AddVariable(new UserVariableConfig(variable));
        }

        public string Header
        {
            get { return header; }
            set { Set(ref header, value, nameof(Header)); }
        }

        public string Data
        {
            get { return data; }
            set { Set(ref data, value, nameof(Data)); }
        }

        public string Formula
        {
            get { return formula; }
            set { Set(ref formula, value, nameof(Formula)); }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set { Set(ref isUsed, value, nameof(IsUsed)); }
        }

        public bool Remote
        {
            get { return remote; }
            set { Set(ref remote, value, nameof(Remote)); }
        }

        public NumberSystems NumberSystem
        {
            get { return numberSystem; }
            set { Set(ref numberSystem, value, nameof(NumberSystem)); }
        }

        /// <summary>
        /// A change of any variable but its Value is announced as a change of this property.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<UserVariableConfig> UserVariablesConfig
        {
            get { return variables.AsReadOnly(); }
        }

        /// <summary>
        /// Adds a variable named with the first default name not in use.
        /// </summary>
        public UserVariableConfig AddVariable()
        {
            return AddVariable((string)null);
        }

        public UserVariableConfig AddVariable(string name)
        {
            name = name ?? DefaultNames.FirstOrDefault(x => variables.All(v => v.Name != x)) ?? "v" + variables.Count;
            return AddVariable(new UserVariableConfig { Name = name });
        }

        public UserVariableConfig AddVariable(UserVariableConfig config)
        {
            variables.Add(config);
            config.PropertyChanged += OnVariableChanged;
            NotifyPropertyChange(nameof(UserVariablesConfig));
            return config;
        }

        public void DeleteVariable(UserVariableConfig config)
        {
            if (variables.Remove(config))
            {
                config.PropertyChanged -= OnVariableChanged;
                NotifyPropertyChange(nameof(UserVariablesConfig));
            }
        }

        private void OnVariableChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(UserVariableConfig.Value))
                NotifyPropertyChange(nameof(UserVariablesConfig));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets field and tells of it when the value changes (counters take each notice as a flip).
        /// </summary>
        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return;
            field = value;
            NotifyPropertyChange(propertyName);
        }

        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
