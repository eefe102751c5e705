/*
 * Stands for the outside dashboard library (DragAndDropLib): code-behind of the gauge styles
 * dictionary, and Find, the lookup in one shared copy through which the views get their styles.
 */
using System.Windows;

namespace DragAndDrop
{
    public partial class GaugeStyles : ResourceDictionary
    {
        private static GaugeStyles shared;

        /// <summary>
        /// The style of that key in one shared copy of this dictionary, or null.
        /// </summary>
        public static Style Find(string key)
        {
            if (shared == null)
                shared = new GaugeStyles();
            return shared[key] as Style;
        }

        public GaugeStyles()
        {
            InitializeComponent();
        }
    }
}
