/*
 * Holds the editable state of a dashboard text label: font color, background, header text and font
 * size. Each is exposed to the property editor through attributes and announced through the base
 * class's OnPropertyChanged. The default constructor creates an 80 by 40 label reading "Etykieta"
 * on a transparent background. The copy constructor, used by CopyModel, duplicates a label with
 * its brushes cloned. GetView links the model to the LabelControl view, and GetUsedParameters
 * reports an empty parameter list.
 */
using System;
using System.Collections.Generic;
using DragAndDrop;
using System.Windows.Media;
using System.ComponentModel;
using System.Activities.Presentation.PropertyEditing;

namespace CanSnifferWPF
{
    [DragAndDropViewAttributeFormResources(typeof(LabelControl), typeof(CanSnifferWPF.Properties.Resources), "TextControlRes")]
    [DragAndDropBlockRepresentation("textControlBlock")]
    [CategoryFromResources(typeof(CanSnifferWPF.Properties.Resources), "DashboardCategoryBasic")]
    public class LabelControlViewModel : CanSnifferControlViewModel
    {
        #region Constructors
        /// <summary>
        /// Width, height and the change flag are fields declared outside this class; setting them
        /// here gives every new label an 80 by 40 size with the flag cleared.
        /// </summary>
        public LabelControlViewModel()
        {
            _fontColor = Brushes.Black;
            _foreground = Brushes.Black;
            _background = Brushes.Transparent;
            _width = 80;
            _height = 40;
            _propChange = false;
            _fontSize = 20;
            _textHeader = "Etykieta";
        }
           
        /// <summary>
        /// All three brushes are cloned with CloneCurrentValue, so the copy gets modifiable brushes
        /// of its own even when the source holds frozen shared ones. Each source brush must be
        /// non-null, or the clone call throws. Fields not assigned here are left to base(source).
        /// </summary>
        public LabelControlViewModel(LabelControlViewModel source)
            : base(source)
        {
            _fontColor = source._fontColor.CloneCurrentValue();
            _foreground = source._foreground.CloneCurrentValue();
            _background = source._background.CloneCurrentValue();
            _fontSize = source._fontSize;
            _textHeader = source._textHeader;
        }
        #endregion

        #region IDnD methods Members

        public override Type GetView()
        {
            return typeof(LabelControl);
        }

        /// <summary>
        /// Returns a fresh empty list each time, so changes a caller makes to it never carry over.
        /// </summary>
        public override List<Parameter> GetUsedParameters()
        {
            return new List<Parameter>();
        }

        /// <summary>
        /// Only a LabelControlViewModel, or a subclass copied as a plain one, produces a copy; any
        /// other model, or null, returns null.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            if (model is LabelControlViewModel)
            {
                return new LabelControlViewModel(model as LabelControlViewModel);
            }
            return null;
        }
        #endregion

        #region Properties

        private Brush _fontColor;
        [Editor(typeof(ColorEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(ColorPropertyEditor))]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(CanSnifferWPF.Properties.Resources), "DashboardDisplayFontColor")]
        [UserEditable]
        [CategoryFromResources(typeof(CanSnifferWPF.Properties.Resources), "DashboardCategoryView")]
        public Brush FontColor
        {
            get { return _fontColor; }
            set
            {
                // Brush has no overloaded !=, so the check is by reference, and a new brush of the
                // same color still raises FontColor.
                if (_fontColor != value)
                {
                    _fontColor = value;
                    OnPropertyChanged("FontColor");
                }
            }
        }

        private Brush _foreground;

        private Brush _background;
        [Editor(typeof(ColorEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(ColorPropertyEditor))]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(CanSnifferWPF.Properties.Resources), "DashboardDisplayNameBackground")]
        [UserEditable]
        [CategoryFromResources(typeof(CanSnifferWPF.Properties.Resources), "DashboardCategoryView")]
        public Brush Background
        {
            get { return _background; }
            set
            {
                // The reference comparison here means only the identical brush instance skips the
                // Background notification.
                if (_background != value)
                {
                    _background = value;
                    OnPropertyChanged("Background");
                }
            }
        }

        private string _textHeader;
        [DisplayNameFromResourcesWithAutoUpdate(typeof(CanSnifferWPF.Properties.Resources), "DashboardDisplayHeader")]
        [UserEditable]
        [CategoryFromResources(typeof(CanSnifferWPF.Properties.Resources), "DashboardCategoryView")]
        public string TextHeader
        {
            get
            {
                return _textHeader;
            }
            set
            {
                // Strings compare by value, so setting the same text again raises nothing.
                if (_textHeader != value)
                {
                    _textHeader = value;
                    OnPropertyChanged("TextHeader");
                }
            }
        }

        /// <summary>
        /// The uint type rules out negative sizes but lets zero through.
        /// </summary>
        private uint _fontSize;
        [Editor(typeof(FontSizeEditor), typeof(PropertyValueEditor))]
        [PropertyEditor(typeof(FontSizePropertyEditor))]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(CanSnifferWPF.Properties.Resources), "DashboardDisplayFontSize")]
        [UserEditable]
        [CategoryFromResources(typeof(CanSnifferWPF.Properties.Resources), "DashboardCategoryView")]
        public uint FontSize
        {
            get { return _fontSize; }
            set
            {
                // An unchanged numeric size raises no notification.
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        #endregion
    }
}
