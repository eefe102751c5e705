/*
 * Dashboard widget that sets a parameter's value, either by parsing text the user sends or by
 * stepping the current value up or down by ChangeStep. Both paths end by assigning
 * Param.CurrentValue. Its attributes register it for drag and drop with the ValueInputGauge view
 * and place the user-editable properties in resource-named categories. The copy constructor,
 * reached through CopyModel, lets dashboard views keep independent copies of the widget's
 * settings.
 */
using System;
using System.Collections.Generic;
using DragAndDrop;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Markup;
using CanSnifferWPF.Properties;
using CanSnifferModel;
using MPProject.XMLLibrary;
using System.Xml.Serialization;
using System.Activities.Presentation.PropertyEditing;

namespace CanSnifferWPF
{
    [DragAndDropBlockRepresentation("sendControlBlock")]
    [CategoryFromResources(typeof(Resources), "DashboardCategoryBasic")]
    [DragAndDropViewAttributeFormResources(typeof(ValueInputGauge), typeof(Resources), "DigitalSendControlRes", "valueInputStyle")]
    internal class ValueInputGaugeViewModel : CanSnifferControlViewModel
    {
        /// <summary>
        /// Parameter the widget writes to; copies made by the copy constructor refer to the same
        /// Parameter instance.
        /// </summary>
        private Parameter _param = null;
        private string _description = "";
        private Brush _foreground;
        private Brush _background;
        private string _formatString;
        private double _changeStep;
        private RelayCommand _increaseCommand;
        private RelayCommand _decreaseCommand;
        private RelayCommand _sendCommand;
        private uint _fontSize;
        private string _sendButtonName;

        /// <summary>
        /// Defaults for a newly dropped widget; _width and _height are fields of the base class.
        /// </summary>
        public ValueInputGaugeViewModel()
        {
            _formatString = "";
            _foreground = Brushes.Black;
            _background = Brushes.Gray;
            _width = 150;
            _height = 100;
            _changeStep = 1;
            // The lambdas read _changeStep when executed, so a later ChangeStep edit takes effect
            // without rebuilding the commands.
            _increaseCommand = new RelayCommand(x => ValueChange(_changeStep));
            _decreaseCommand = new RelayCommand(x => ValueChange(_changeStep * -1));
            // The command parameter is cast to string, so a non-string parameter throws while null
            // reaches TryParse and is ignored.
            _sendCommand = new RelayCommand(x => ParseValueAndSend((string)x));
            _fontSize = 30;
        }

        /// <summary>
        /// Brushes are cloned with CloneCurrentValue so the copy does not share brush instances
        /// with the source. The commands are rebuilt so they capture the copy; reusing the source's
        /// commands would step by the source's ChangeStep.
        /// </summary>
        public ValueInputGaugeViewModel(ValueInputGaugeViewModel source):base(source)
        {
            _param = source._param;
            _description = source._description;
            _formatString = source._formatString;
            _foreground = source._foreground.CloneCurrentValue();
            _background = source._background.CloneCurrentValue();
            _changeStep = source._changeStep;
            _increaseCommand = new RelayCommand(x => ValueChange(_changeStep));
            _decreaseCommand = new RelayCommand(x => ValueChange(_changeStep * -1));
            _sendCommand = new RelayCommand(x => ParseValueAndSend((string)x));
            _fontSize = source._fontSize;
            _sendButtonName = source._sendButtonName;
        }

        /// <summary>
        /// XmlIgnore keeps the parameter out of XML serialization of the widget.
        /// </summary>
        [XmlIgnore]
        [Editor(typeof(ParametersTXPropertyEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(TXParameterEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameChannel")]
        [UserEditable]
        public Parameter Param
        {
            get
            {
                return _param;
            }
            set
            {
                if (value != _param)
                {
                    _param = value;
                    OnPropertyChanged("Param");
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {

                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        [UserEditable]
        [Editor(typeof(ColorEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(ColorPropertyEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayFontColor")]
        public Brush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    OnPropertyChanged("Foreground");
                }
            }
        }

        [UserEditable]
        [Editor(typeof(ColorEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(ColorPropertyEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameBackground")]
        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                if (_background != value)
                {
                    _background = value;
                    OnPropertyChanged("Background");
                }
            }
        }

        [UserEditable]
        [PropertyEditor(typeof(ZerosFormatEditor))]
        [Editor(typeof(NoZerosEditor), typeof(PropertyValueEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameDataFormat")]
        public string FormatString
        {
            get
            {
                return _formatString;
            }
            set
            {
                if (_formatString != value)
                {
                    _formatString = value;
                    OnPropertyChanged("FormatString");
                }
            }
        }

        public RelayCommand IncreaseCommand
        {
            get
            {
                return _increaseCommand;
            }
            set
            {
                if (_increaseCommand != value)
                {
                    _increaseCommand = value;
                    OnPropertyChanged("IncreaseCommand");
                }
            }
        }

        public RelayCommand DecreaseCommand
        {
            get
            {
                return _decreaseCommand;
            }
            set
            {
                if (_decreaseCommand != value)
                {
                    _decreaseCommand = value;
                    OnPropertyChanged("DecreaseCommand");
                }
            }
        }

        public RelayCommand SendCommand
        {
            get
            {
                return _sendCommand;
            }
            set
            {
                if (_sendCommand != value)
                {
                    _sendCommand = value;
                    OnPropertyChanged("SendCommand");
                }
            }
        }

        [UserEditable]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryAdvanced")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayChangeStep")]
        public double ChangeStep
        {
            get
            {
                return _changeStep;
            }
            set
            {
                if (_changeStep != value)
                {
                    _changeStep = value;
                    OnPropertyChanged("ChangeStep");
                }
            }
        }

        [UserEditable]
        [Editor(typeof(FontSizeEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(FontSizePropertyEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayFontSize")]
        public uint FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged("FontSize");
                }

            }
        }

        public string SendButtonName
        {
            get
            {
                return _sendButtonName;
            }
            set
            {
                if (_sendButtonName != value)
                {
                    _sendButtonName = value;
                    OnPropertyChanged("SendButtonName");
                }
            }
        }

        #region overrides

        public override Type GetView()
        {
            return typeof(ValueInputGauge);
        }

        /// <summary>
        /// Always returns one entry, which is null when no parameter is assigned.
        /// </summary>
        public override List<Parameter> GetUsedParameters()
        {
            return new List<Parameter>() { Param };
        }

        #endregion

        #region Events implemantation

        /// <summary>
        /// Both step commands call this, increase with +ChangeStep and decrease with -ChangeStep.
        /// Example: CurrentValue 5.0 with step 1 sends 6.0 or 4.0. The unboxing cast throws for a
        /// null Param, a null value or any value not boxed as double, such as an int, and the catch
        /// then sends nothing.
        /// </summary>
        public void ValueChange(double value)
        {
            double temp;
            try
            {
                temp = (double)Param.CurrentValue;
            }
            catch
            {
                return;
            }
            SendValue(temp + value);
        }

        /// <summary>
        /// Text that double.TryParse (current culture) rejects is ignored, so nothing is sent.
        /// </summary>
        private void ParseValueAndSend(string valueString)
        {
            double value = Double.NaN;
            if (double.TryParse(valueString, out value))
            {
                SendValue(value);
            }
        }

        /// <summary>
        /// Assigning CurrentValue is the only way this widget sends a value; with no parameter
        /// assigned the value is dropped.
        /// </summary>
        private void SendValue(double value)
        {
            if (Param != null)
            {
                Param.CurrentValue = value;
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Returns null when the model is not a ValueInputGaugeViewModel; otherwise it builds a new
        /// instance through the copy constructor.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            if (model is ValueInputGaugeViewModel)
            {
                return new ValueInputGaugeViewModel(model as ValueInputGaugeViewModel);
            }
            else
                return null;
        }

        #endregion
    }
}
