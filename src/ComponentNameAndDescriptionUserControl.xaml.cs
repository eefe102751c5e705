/*
 * Code-behind for a component name and description editor; it only loads its XAML layout.
 */
namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for ComponentNameAndDescriptionUserControl.xaml
    /// </summary>
    public partial class ComponentNameAndDescriptionUserControl : ExplicitBindingUserControl
    {

        public ComponentNameAndDescriptionUserControl()
        {
            InitializeComponent();
        }

        
    }
}
