/*
 * Stands for the outside dashboard library (DragAndDropLib): code-behind of the gauge styles
 * dictionary, so the app can merge it as <dd:GaugeStyles />.
 */
using System.Windows;

namespace DragAndDrop
{
    public partial class GaugeStyles : ResourceDictionary
    {
        public GaugeStyles()
        {
            InitializeComponent();
        }
    }
}
