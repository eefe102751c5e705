/*
 * Wraps a Parameter as a leaf node of a component tree. Name and Description read and write
 * straight through to the wrapped parameter. Every property change the parameter raises is raised
 * again by the leaf, keeping the old value when the parameter supplied one.
 */
namespace CanSnifferWPF
{
    using Calmelia.CanSnifferFormula;
    using MPProject.MPModelLibrary;
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class LeafWithParameter : Leaf
    {
        #region Properties

        public override string Name
        {
            set
            {
                // Null or empty names are ignored, so the wrapped parameter keeps its previous
                // name; Description has no such guard.
                if (value != null && value != string.Empty)
                {
                    Parameter.Name = value;
                }
            }
            get { return Parameter.Name; }
        }

        public override string Description
        {
            set
            {
                Parameter.Description = value;
            }
            get { return Parameter.Description; }
        }


        private Parameter parameter;

        public Parameter Parameter
        {
            get { return parameter; }
            set 
            {
                // Detaches from the previous parameter first, so a replaced parameter no longer
                // forwards its changes through this leaf.
                if (parameter != null) parameter.PropertyChanged -= OnParameterPropertyChanged;
                parameter = value;
                parameter.PropertyChanged += OnParameterPropertyChanged;

                // Name is read from the new parameter, so a swap is announced as a Name change.
                NotifyPropertyChange("Name");
            }
        }

        #endregion

        #region Constructors

        public LeafWithParameter() : this(new Parameter())
        {
            
        }

        public LeafWithParameter(Parameter parameter)
        {
            Parameter = parameter;
        }

        public LeafWithParameter(Parameter parameter, Composite parent) : base(parent)
        {
            Parameter = parameter;
        }

        #endregion

        #region Private method

        private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the old value when the parameter sent one, such as on a rename; other changes
            // are forwarded by name only.
            if (e is PropertyChangedEventArgsWithOldValue)
                NotifyPropertyChangedWithOldValue(e.PropertyName, (e as PropertyChangedEventArgsWithOldValue).OldValue);
            else
                NotifyPropertyChange(e.PropertyName);
        }

        #endregion

        #region Clone
        /// <summary>
        /// Kopiowanie parametru.
        /// </summary>
        /// <returns>Skopiowany parametr.</returns>
        public override Component Clone()
        {
            // The copy starts from the parameterless constructor, so it is not given this leaf's
            // parent. It keeps the same id, so Parameter.Equals treats the original and the copy
            // as equal.
            return new LeafWithParameter() { Parameter = new Parameter(parameter) };
        }

        #endregion
    }
}
