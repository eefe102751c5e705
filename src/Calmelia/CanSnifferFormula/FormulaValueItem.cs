/*
 * The result of a calculation item (a number for a receive item, a frame for a transmit item), and
 * the error state of a calculation.
 */
namespace Calmelia.CanSnifferFormula
{
    using System.ComponentModel;

    public class FormulaValueItem : INotifyPropertyChanged
    {
        private object value;

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class CalculationModule
    {
        public bool Error { get; set; }

        public string ErrorMessage { get; set; }
    }
}
