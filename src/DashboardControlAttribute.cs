/*
 * Attribute that marks a UserControl class as a dashboard visualization element. IsUsed defaults
 * to true, and only one such attribute is allowed per class.
 */
using System;

namespace CanSnifferWPF
{
    /// <summary>
    /// атрибут UserControl для элементов таблиц VisualizationControl
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DashboardControlAttribute : Attribute
    {
        #region public members
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public bool IsUsed { get; private set; }
        #endregion
        
        #region ctor
        public DashboardControlAttribute(bool isUsed = true)
        {
            IsUsed = isUsed;
        }
        #endregion
    }
}
