/*
 * A view model for a dashboard status block that shows one received parameter as text through
 * TextControl, with foreground and background brushes. It has no format string or font size, and
 * its default size is 200 by 60. Attributes register the block and pick receive-parameter and
 * color editors. CopyModel duplicates it through the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using x = System.Xml.Serialization;
using System.Xml;
using System.Activities.Presentation.PropertyEditing;
using DragAndDrop;

namespace CanSnifferWPF
{
	[CategoryFromResources(typeof(Properties.Resources), "DashboardCategoryBasic")]
	[DragAndDropViewAttributeFormResources(typeof(TextControl), typeof(Properties.Resources), "StatusControlRes")]
	[DragAndDropBlockRepresentation("statusControlBlock")]
	public class TextDisplayGaugeViewModel : CanSnifferControlViewModel
	{
		/// <summary>
		/// Defaults: no parameter, empty description, black on gray, and a 200 by 60 size stored in
		/// the base fields.
		/// </summary>
		public TextDisplayGaugeViewModel()
		{
			_param = null;
			_description = "";
			_foreground = Brushes.Black;
			_background = Brushes.Gray;
			_width = 200;
			_height = 60;
		}

		/// <summary>
		/// The parameter is shared, while CloneCurrentValue gives the copy separate, modifiable
		/// brushes.
		/// </summary>
		public TextDisplayGaugeViewModel(TextDisplayGaugeViewModel source)
			: base(source)
		{
			_param = source._param;
			_description = source._description;
			_foreground = source._foreground.CloneCurrentValue();
			_background = source._background.CloneCurrentValue();
		}

		private Parameter _param;
		private string _description;
		private Brush _foreground;
		private Brush _background;
		/// <summary>
		/// The RX editors limit choices to receive parameters, and XmlIgnore keeps the Parameter
		/// object out of XML serialization.
		/// </summary>
		[PropertyEditor(typeof(RXParameterEditor))]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(Properties.Resources), "DashboardDisplayNameChannel")]
		[Editor(typeof(ParametersRXPropertyEditor), typeof(PropertyValueEditor))]
		[CategoryFromResources(typeof(Properties.Resources), "DashboardCategoryParameters")]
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
				if (_param != value)
				{
					_param = value;
					OnPropertyChanged("Param");
				}
			}
		}

		/// <summary>
		/// Description has no UserEditable or editor attributes, so the property grid does not
		/// expose it.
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

		/// <summary>
		/// This uses the "DashboardDisplayNameForeground" label, not the font-color label used by
		/// the other gauges.
		/// </summary>
		[UserEditable]
		[Editor(typeof(ColorEditor),typeof(PropertyValueEditor))]
		[CategoryFromResources(typeof(Properties.Resources), "DashboardCategoryView")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(CanSnifferWPF.Properties.Resources),"DashboardDisplayNameForeground")]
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
		[CategoryFromResources(typeof(Properties.Resources), "DashboardCategoryView")]
		[DisplayNameFromResourcesWithAutoUpdate(typeof(CanSnifferWPF.Properties.Resources),"DashboardDisplayNameBackground")]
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
        public override Type GetView()
        {
            return typeof(TextControl);
        }

        /// <summary>
        /// The list always has one element, which is null until a channel is selected.
        /// </summary>
        public override List<Parameter> GetUsedParameters()
        {
            return new List<Parameter>() { Param };
        }

        /// <summary>
        /// This returns a copy of the argument when it is a TextDisplayGaugeViewModel, and null
        /// otherwise.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            if (model is TextDisplayGaugeViewModel)
            {
                return new TextDisplayGaugeViewModel(model as TextDisplayGaugeViewModel);
            }
            else return null;
        }
	}
}
