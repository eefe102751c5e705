/*
 * Holds the editable settings of an arc gauge dashboard control that is bound to one received
 * parameter: the parameter, colours, scale-line counts, a data format and an optional local range.
 * Each property setter stores the new value and raises a change notification through the inherited
 * OnPropertyChanged only when the value differs, so listeners hear only of real changes. The
 * parameterless constructor sets the defaults. The copy constructor duplicates a configured gauge,
 * and CopyModel builds its copies through it. GetUsedParameters reports the bound parameter.
 */
using System.Collections.Generic;
using DragAndDrop;
using System.ComponentModel;
using System.Windows.Media;
using Calmelia.CanSnifferModel.Messages;
using Calmelia.CanSnifferFormula;
using OblaLia.CommunicationClassLibrary;
using Calmelia.CanSnifferModel;
using System.Xml.Serialization;
using CanSnifferWPF.Properties;

namespace CanSnifferWPF
{
    /// <summary>
    /// modyfikuje wartość analogową - np. predkosciomierz, podpiete do ramki danych
    /// </summary>
    [DragAndDropBlockRepresentation("analogueControlBlock")]
    [DragAndDropViewAttributeFormResources(typeof(DragAndDrop.ArcGauge), typeof(Resources), "AnalogControlRes")]
    [CategoryFromResources(typeof(Resources), "DashboardCategoryBasic")]
    public class ArcGaugeViewModel : CanSnifferControlViewModel
    {
        /// <summary>
        /// Sets up a gray 170 by 170 gauge with black lines and black text, seven scale lines and
        /// no minor ones, an empty format, and a local range of 0 to 1 that is switched off. The
        /// size goes into the inherited fields directly, so the base Height setter does not run and
        /// the scale of 1 set by the base constructor is not recalculated.
        /// </summary>
        public ArcGaugeViewModel()
            : base()
        {
            _param = null;
            _description = "";
            _foreground = Brushes.Black;
            _background = Brushes.Gray;
            _fontColor = Brushes.Black;
            _width = 170;
            _height = 170;
            _noOfScaleLines = 7;
            _noOfMinorScaleLines = 0;
            _formatString = "";
            _localMin = 0d;
            _localMax = 1d;
            _useLocalRange = false;
        }

        /// <summary>
        /// Brushes are cloned with CloneCurrentValue, so the copy gets its own modifiable brushes
        /// instead of sharing the source's instances, which may be frozen ones such as
        /// Brushes.Black. The parameter, by contrast, is copied as a reference, so both gauges
        /// point at the same Parameter object.
        /// </summary>
        public ArcGaugeViewModel(ArcGaugeViewModel source)
            : base(source)
        {
            _param = source._param;
            _description = source._description;
            _foreground = source._foreground.CloneCurrentValue();
            _background = source._background.CloneCurrentValue();
            _fontColor = source._fontColor.CloneCurrentValue();
            _noOfScaleLines = source._noOfScaleLines;
            _noOfMinorScaleLines = source._noOfMinorScaleLines;
            _formatString = source._formatString;
            _localMin = source._localMin;
            _localMax = source._localMax;
            _useLocalRange = source._useLocalRange;
        }

        //parametery z DbC
        private Parameter _param;
        /// <summary>
        /// The channel the gauge shows. XmlIgnore keeps it out of XmlSerializer output. The setter
        /// compares references, so assigning a different object that describes the same channel
        /// still counts as a change.
        /// </summary>
        [DragAndDrop.UserEditable]
        [PropertyEditorAttribute(typeof(RXParameterEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameChannel")]
        [XmlIgnore]
        [Editor(typeof(ParametersRXPropertyEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))] //For double click editor
        public Parameter Param
        {
            get { return _param; }
            set
            {
                if (!ReferenceEquals(value, _param))
                {
                    _param = value;
                    OnPropertyChanged("Param");
                }
            }
        }
        //Opis ramki
        private string _description;
        /// <summary>
        /// Free text for the bound frame, empty by default. Unlike the other settings it carries no
        /// UserEditable or editor attribute.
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
        //Kolor główny
        private Brush _foreground;
        /// <summary>
        /// Colour of the gauge lines. The brush setters compare by reference, so a new brush of the
        /// same colour still raises the notification.
        /// </summary>
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameLineColor")]
        [UserEditable]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [PropertyEditorAttribute(typeof(ColorPropertyEditor))]
        [Editor(typeof(ColorEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        public Brush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                if (!ReferenceEquals(_foreground, value))
                {
                    _foreground = value;
                    OnPropertyChanged("Foreground");
                }
            }
        }
        //tło
        private Brush _background;
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [UserEditable]
        [PropertyEditorAttribute(typeof(ColorPropertyEditor))]
        [Editor(typeof(ColorEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameBackground")]
        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                if (!ReferenceEquals(_background, value))
                {
                    _background = value;
                    OnPropertyChanged("Background");
                }
            }
        }
        //liczba oznaczeń
        private uint _noOfScaleLines;
        /// <summary>
        /// Number of main scale marks, 7 by default. Being uint, it cannot go below 0, and the
        /// setter adds no upper bound.
        /// </summary>
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameMarkerNumber")]
        [UserEditable]
        [PropertyEditorAttribute(typeof(CountPropertyEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [Editor(typeof(CountEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        public uint NumberOfScaleLines
        {
            get
            {
                return _noOfScaleLines;
            }
            set
            {
                if (_noOfScaleLines != value)
                {
                    _noOfScaleLines = value;
                    OnPropertyChanged("NumberOfScaleLines");
                }
            }
        }
        //liczba podoznaczeń
        private uint _noOfMinorScaleLines;
        /// <summary>
        /// Number of minor marks between the main ones, 0 by default.
        /// </summary>
        [UserEditable]
        [PropertyEditorAttribute(typeof(CountPropertyEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [Editor(typeof(CountEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameMinorMarkerNumber")]
        public uint NumberOfMinorScaleLines
        {
            get
            {
                return _noOfMinorScaleLines;
            }
            set
            {
                if (_noOfMinorScaleLines != value)
                {
                    _noOfMinorScaleLines = value;
                    OnPropertyChanged("NumberOfMinorScaleLines");
                }
            }
        }
        //kolor tekstu
        private Brush _fontColor;
        [CategoryFromResources(typeof(Resources), "DashboardCategoryView")]
        [UserEditable]
        [Editor(typeof(ColorEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        [PropertyEditorAttribute(typeof(ColorPropertyEditor))]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayFontColor")]
        public Brush FontColor
        {
            get
            {
                return _fontColor;
            }
            set
            {
                if (!ReferenceEquals(_fontColor, value))
                {
                    _fontColor = value;
                    OnPropertyChanged("FontColor");
                }
            }
        }
        //format danych
        private string _formatString;
        /// <summary>
        /// Data format text, empty by default. It is edited through the format editors named in the
        /// attributes.
        /// </summary>
        [UserEditable]
        [PropertyEditorAttribute(typeof(ZerosFormatEditor))]
        [CategoryFromResources(typeof(Resources), "DashboardCategoryParameters")]
        [Editor(typeof(NoZerosEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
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

        /// <summary>
        /// LocalMin, LocalMax and UseLocalRange form an optional range that runs from 0 to 1 and is
        /// off by default. The setters do not check the values against each other, so LocalMin may
        /// be set above LocalMax.
        /// </summary>
        private double _localMin;
        [CategoryFromResources(typeof(Resources), "DashboardCategoryAdvanced")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameLocalMin")]
        [UserEditable]
        public double LocalMin
        {
            get
            {
                return _localMin;
            }
            set
            {
                if (_localMin != value)
                {
                    _localMin = value;
                    OnPropertyChanged("LocalMin");
                }
            }
        }

        private double _localMax;
        [CategoryFromResources(typeof(Resources), "DashboardCategoryAdvanced")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameLocalMax")]
        [UserEditable]
        public double LocalMax
        {
            get
            {
                return _localMax;
            }
            set
            {
                if (_localMax != value)
                {
                    _localMax = value;
                    OnPropertyChanged("LocalMax");
                }
            }
        }

        private bool _useLocalRange;
        [CategoryFromResources(typeof(Resources), "DashboardCategoryAdvanced")]
        [DisplayNameFromResourcesWithAutoUpdate(typeof(Resources), "DashboardDisplayNameUseLocalRange")]
        [UserEditable]
        public bool UseLocalRange
        {
            get
            {
                return _useLocalRange;
            }
            set
            {
                if (_useLocalRange != value)
                {
                    _useLocalRange = value;
                    OnPropertyChanged("UseLocalRange");
                }
            }
        }

        /// <summary>
        /// Copies the argument, not this instance. An ArcGaugeViewModel or any subclass of it goes
        /// through the copy constructor. Any other type, and null, makes the is test fail and
        /// yields null.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            if (model is ArcGaugeViewModel)
                return new ArcGaugeViewModel(model as ArcGaugeViewModel);
            return null;
        }
        /// <summary>
        /// Metoda zwraca listę parametrów używanych w danej kontrolce
        /// </summary>
        public override List<Parameter> GetUsedParameters()
        {
            // The list always holds exactly one entry, which is null while no channel has been
            // chosen.
            return new List<Parameter>() { Param };
        }

    }
}
