/*
 * A view model for a dashboard gauge that displays a received parameter and switches a request
 * parameter on and off. Class attributes register it as a drag-and-drop block with ValueInputGauge
 * as its view. Property attributes pick the editors: receive-parameter editors for Param and
 * transmit-parameter editors for ReqParam. SendCommand calls SendRequest, which toggles
 * ReqParam.IsRunning. CopyModel duplicates a gauge through the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using DragAndDrop;
using System.ComponentModel;
using CanSnifferWPF.Properties;
using System.Xml;
using x = System.Xml.Serialization;
using System.Activities.Presentation.PropertyEditing;

namespace CanSnifferWPF
{
	[DragAndDropBlockRepresentation("rxTxControlBlock")]
	[DragAndDropViewAttributeFormResources(typeof(ValueInputGauge), typeof(Resources), "ReqControlRes", "reqReciveStyle")]
	[CategoryFromResources(typeof(Resources), "DashboardCategoryBasic")]
	public class ReqReciveGaugeViewModel : CanSnifferControlViewModel
	{
		/// <summary>
		/// Defaults: no parameters, black text on gray, a 150 by 100 size in the base fields, and
		/// font size 30. ReqParam and SendButtonName start null, and so do the increase and
		/// decrease commands.
		/// </summary>
		public ReqReciveGaugeViewModel()
		{
			_param = null;
			_description = "";
			_formatString = "";
			_foreground =  Brushes.Black;
			_background =  Brushes.Gray;
			_width = 150;
			_height = 100;
	        _sendCommand = new RelayCommand(x => this.SendRequest());
	        _fontSize = 30;
		}

		/// <summary>
		/// Parameters are shared by reference, so the copy reads the same channels. Brushes are
		/// cloned with CloneCurrentValue, so the copy gets its own modifiable brush even when the
		/// source holds a frozen one such as Brushes.Black.
		/// </summary>
		public ReqReciveGaugeViewModel(ReqReciveGaugeViewModel source)
			: base(source)
		{
			_param = source._param;
			_reqParam = source._reqParam;
			_description = source._description;
			_formatString = source._formatString;
			_foreground = source._foreground.CloneCurrentValue();
			_background = source._background.CloneCurrentValue();
			// The command is rebuilt so that it runs this copy's SendRequest and so follows this
			// copy's ReqParam, not the source's.
			_sendCommand = new RelayCommand(x => this.SendRequest());
			_fontSize = source._fontSize;
			_sendButtonName = source._sendButtonName;
		}

        private Parameter _param;
        private Parameter _reqParam;
		private string _description;
		private Brush _foreground;
		private Brush _background;
		private string _formatString;
		private RelayCommand _increaseCommand;
		private RelayCommand _decreaseCommand;
		private RelayCommand _sendCommand;
		/// <summary>
		/// This is the channel the gauge shows. The RX editors offer only receive parameters, and
		/// XmlIgnore keeps the Parameter object out of XML serialization.
		/// </summary>
		[DragAndDrop.PropertyEditor(typeof(RXParameterEditor))]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameChannel")]
		[Editor(typeof(ParametersRXPropertyEditor),typeof(PropertyValueEditor))]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
		[UserEditable]
		[x.XmlIgnore]
		public Parameter Param
		{
			get
			{
				return _param;
			}
			set
			{
				// Setters compare by reference and raise PropertyChanged only when the value
				// actually changes.
				if (_param != value)
				{
					_param = value;
					OnPropertyChanged("Param");
				}
			}
		}

		/// <summary>
		/// This is the parameter that SendRequest toggles. It uses the transmit-side editors but
		/// the same display-name resource as Param.
		/// </summary>
		[UserEditable]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayNameChannel")]
        [DragAndDrop.PropertyEditor(typeof(TXParameterEditor))]
		[Editor(typeof(ParametersTXPropertyEditor),typeof(PropertyValueEditor))]
		[x.XmlIgnore]
		public Parameter ReqParam
		{
			get
			{
				return _reqParam;
			}
			set
			{
				if (_reqParam != value)
				{
					_reqParam = value;
					OnPropertyChanged("ReqParam");
				}
			}
		}

		/// <summary>
		/// Description carries no UserEditable or editor attributes, so the property-grid
		/// attributes do not expose it.
		/// </summary>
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
		[CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
		[PropertyEditor(typeof(ColorPropertyEditor))]
		[Editor(typeof(ColorEditor),typeof(PropertyValueEditor))]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayFontColor")]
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
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayNameBackground")]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
		[PropertyEditor(typeof(ColorPropertyEditor))]
		[Editor(typeof(ColorEditor),typeof(PropertyValueEditor))]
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

		/// <summary>
		/// This is an empty string by default and is edited through the zeros-format editors.
		/// </summary>
		[UserEditable]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayNameDataFormat")]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
		[PropertyEditor(typeof(ZerosFormatEditor))]
		[Editor(typeof(NoZerosEditor),typeof(PropertyValueEditor))]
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
		/// <summary>
		/// Nothing in this class assigns the increase and decrease commands, so they stay null
		/// unless set from outside.
		/// </summary>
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
		/// <summary>
		/// Kept as uint so a negative size cannot be stored; the default is 30.
		/// </summary>
		private uint _fontSize;
		[UserEditable]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayFontSize")]
		[Editor(typeof(FontSizeEditor),typeof(PropertyValueEditor))]
		[PropertyEditor(typeof(FontSizePropertyEditor))]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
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

        /// <summary>
        /// This is null after the default constructor and is carried over by the copy constructor.
        /// </summary>
        private string _sendButtonName;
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

        public override Type GetView()
        {
            return typeof(ValueInputGauge);
        }

        /// <summary>
        /// Only Param is reported, not ReqParam. A fresh gauge returns a one-element list that
        /// holds null.
        /// </summary>
        public override List<Parameter> GetUsedParameters()
        {
            return new List<Parameter>() { Param };
        }

        /// <summary>
        /// This acts as a start/stop toggle. For example, with a stopped ReqParam whose value is
        /// 12, the first call clears the value and sets IsRunning to true; the next call sets it
        /// back to false and keeps whatever value arrived. A null ReqParam does nothing.
        /// </summary>
        private void SendRequest()
        {
            if (ReqParam != null)
            {
                if (!ReqParam.IsRunning)
                    ReqParam.CurrentValue = null;
                ReqParam.IsRunning = !ReqParam.IsRunning;
            }
        }

        /// <summary>
        /// This copies the argument, not this instance. It returns null for any other model type.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            if (model is ReqReciveGaugeViewModel)
            {
                return new ReqReciveGaugeViewModel(model as ReqReciveGaugeViewModel);
            }
            else return null;
        }
	}
}
