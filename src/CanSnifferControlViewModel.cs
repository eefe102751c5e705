/*
 * Base class for dashboard control view models that ties a control's height, width and SizeScale
 * together. Changing Height recomputes the scale from the ratio of the new height to the old one.
 * Changing SizeScale rescales both dimensions through the Height and Width setters, while changing
 * Width alone never touches the scale. Subclasses supply GetUsedParameters to report the
 * parameters they display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Calmelia.CanSnifferModel;
using DragAndDrop;
using CanSnifferWPF.Properties;


namespace CanSnifferWPF
{
    /// <summary>
    /// Klasa służąca jako ViewModel dla kontrolek dashbordu.
    /// </summary>
    public abstract class CanSnifferControlViewModel : DragAndDropBasicControlViewModel
    {
        /// <summary>
        /// Subclass constructors can set these fields directly, which skips the setters and their
        /// scale logic.
        /// </summary>
        protected double _height;
        protected double _width;
        protected bool _isEnabled;
        protected double _sizeScale;
        protected bool _propChange;
        /// <summary>
        /// Metoda zwraca listę parametrów używanych w danej kontrolce
        /// </summary>
        public abstract List<Parameter> GetUsedParameters();

        #region Konstruktory

        public CanSnifferControlViewModel()
            : base()
        {
            _sizeScale = 1;
            _propChange = true;
        }

        public CanSnifferControlViewModel(CanSnifferControlViewModel source)
            : base(source)
        {
            _sizeScale = source._sizeScale;
            _propChange = source._propChange;
        }

        #endregion Konstruktory

        public override double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }

        public override double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    // A zero height gives no ratio to derive a scale from, so the first size set
                    // from zero leaves the scale unchanged.
                    if (_height != 0)
                        SetScale(_height, value);
                    _height = value;
                    this.OnPropertyChanged("Height");
                }
            }
        }

        [DisplayName("Skala")]
        [Category("Widok")]
        [DragAndDrop.UserEditable]
        public double SizeScale
        {
            get
            {
                return _sizeScale;
            }
            set
            {
                if (_sizeScale != value)
                {
                    // This must run before the field is updated, because it divides by the old
                    // scale and the nested Height setter reads _sizeScale too. Example: changing
                    // the scale from 1 to 2 with a height of 170 sets Height to 340, whose
                    // SetScale writes 340 / (170 / 1) = 2. The next line then stores the exact
                    // value, replacing any rounded one.
                    SetHeightWidth(_sizeScale, value);
                    _sizeScale = value;
                    this.OnPropertyChanged("SizeScale");
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        public override bool PropChange
        {
            get { return _propChange; }
            set
            {
                // Unlike the other setters, this one raises no change notification.
                if (_propChange != value)
                {
                    _propChange = value;
                }
            }
        }

        /// <summary>
        /// Accepts any element and reads nothing from it.
        /// </summary>
        public override bool InitializeFormXElement(XElement element)
        {
            return true;
        }

        /// <summary>
        /// modyfikuje wysokość i szerokość kontrolki w odpowiedzi na zmianę skali
        /// </summary>
        private void SetHeightWidth(double oldScale, double newScale)
        {
            Height = _height / oldScale * newScale;
            Width = _width / oldScale * newScale;
        }

        /// <summary>
        /// Modyfikuje współczynnik skali w odpowiedzi na zmianę wysokości i szerokości
        /// </summary>
        private void SetScale(double oldValue, double newValue)
        {
            // Dividing the old height by the current scale recovers the unscaled height, and the
            // new height divided by that gives the new scale, rounded to two decimals. Example: a
            // height of 170 at scale 1 changed to 255 gives 255 / 170 = 1.5.
            _sizeScale = Math.Round(((newValue / (oldValue / _sizeScale))), 2);
            this.OnPropertyChanged("SizeScale");
        }
    }
}
