/*
 * A view model for a dashboard gauge that shows one received parameter, with a format string,
 * colors and font size, through SimpleDisplayGaugeView. Class attributes register it as a
 * drag-and-drop block. Property attributes choose the property-grid editors, and Param gets the
 * receive-parameter editors. CopyModel duplicates a gauge through the copy constructor, which
 * shares the parameter and clones the brushes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using DragAndDrop;
using CanSnifferWPF.Properties;
using x = System.Xml.Serialization;
using System.Xml;
using System.Activities.Presentation.PropertyEditing;
namespace CanSnifferWPF
{
	[DragAndDropBlockRepresentation("digitalControlBlock")]
	[DragAndDropViewAttributeFormResources(typeof(SimpleDisplayGaugeView), typeof(Resources), "DigtalControlRes")]
	[CategoryFromResources(typeof(Resources), "DashboardCategoryBasic")]
	public class SimpleDisplayGaugeViewModel : CanSnifferControlViewModel
	{
		/// <summary>
		/// Defaults: no parameter, empty description and format, black text on gray, a 150 by 100
		/// size in the base fields, and font size 30.
		/// </summary>
		public SimpleDisplayGaugeViewModel()
		{
			_param = null;
			_description = "";
			_formatString = "";
			_foreground =  Brushes.Black;
			_background =  Brushes.Gray;
			_width = 150;
			_height = 100;
			_fontSize = 30;
		}

		/// <summary>
		/// Param is shared by reference. CloneCurrentValue gives the copy its own modifiable
		/// brushes, so recoloring one gauge leaves the other unchanged.
		/// </summary>
		public SimpleDisplayGaugeViewModel(SimpleDisplayGaugeViewModel source)
			: base(source)
		{
			_param = source._param;
			_description = source._description;
			_formatString = source._formatString;
			_foreground = source._foreground.CloneCurrentValue();
			_background = source._background.CloneCurrentValue();
			_fontSize = source._fontSize;
		}

		private Parameter _param;
		private string _description;
		private Brush _foreground;
		private Brush _background;
		private string _formatString;
		/// <summary>
		/// The RX editors limit choices to receive parameters, and XmlIgnore keeps the Parameter
		/// object out of XML serialization.
		/// </summary>
		[PropertyEditor(typeof(RXParameterEditor))]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameChannel")]
		[Editor(typeof(ParametersRXPropertyEditor), typeof(PropertyValueEditor))]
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
				// The change notification fires only when the reference differs; assigning the
				// same Parameter again is ignored.
				if (_param != value)
				{
					_param = value;
					OnPropertyChanged("Param");
				}
			}
		}
		/// <summary>
		/// Description has no UserEditable or editor attributes, so the property grid does not
		/// offer it.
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
		[Editor(typeof(ColorEditor),typeof(PropertyValueEditor))]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayFontColor")]
		[PropertyEditor(typeof(ColorPropertyEditor))]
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
		[Editor(typeof(ColorEditor),typeof(PropertyValueEditor))]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayNameBackground")]
		[PropertyEditor(typeof(ColorPropertyEditor))]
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
		/// This starts as an empty string and is edited through the zeros-format editors.
		/// </summary>
		[UserEditable]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayNameDataFormat")]
		[Editor(typeof(NoZerosEditor),typeof(PropertyValueEditor))]
		[PropertyEditor(typeof(ZerosFormatEditor))]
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
		/// As a uint, this cannot hold a negative size; the default is 30.
		/// </summary>
		private uint _fontSize;
		[UserEditable]
		[Editor(typeof(FontSizeEditor),typeof(PropertyValueEditor))]
		[CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Resources),"DashboardDisplayFontSize")]
		[PropertyEditor(typeof(FontSizePropertyEditor))]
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

        public override Type GetView()
        {
            return typeof(SimpleDisplayGaugeView);
        }

        /// <summary>
        /// The result holds exactly one entry, which is null when no channel is chosen.
        /// </summary>
        public override List<Parameter> GetUsedParameters()
        {
            return new List<Parameter>() { Param };
        }

        /// <summary>
        /// This copies the argument rather than this instance, and returns null when the argument
        /// is another model type.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            if (model is SimpleDisplayGaugeViewModel)
            {
                return new SimpleDisplayGaugeViewModel(model as SimpleDisplayGaugeViewModel);
            }
            else return null;
        }
	}
}
