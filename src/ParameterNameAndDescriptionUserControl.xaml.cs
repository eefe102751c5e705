/*
 * Code-behind for a parameter name and description editor; it only loads its XAML layout.
 */
namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for ParameterNameAndDescriptionUserControl.xaml
    /// </summary>
    public partial class ParameterNameAndDescriptionUserControl : ExplicitBindingUserControl
    {

        public ParameterNameAndDescriptionUserControl()
        {
            InitializeComponent();
        }

        
    }
}
