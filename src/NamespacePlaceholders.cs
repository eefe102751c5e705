/*
 * Namespaces the program's files import but use nothing from: PanelsManagementControl.xaml.cs,
 * ParameterCommandsViewModel.cs, ValueInputGaugeViewModel.cs and the dashboard view models. One
 * empty placeholder keeps each in existence.
 */
namespace CanSnifferWPF.mvvm.viewmodel.panels
{
    internal static class Placeholder
    {
    }
}

namespace CanSnifferWPF.Services.ServiceInterfaces
{
    internal static class Placeholder
    {
    }
}

namespace CanSnifferModel
{
    internal static class Placeholder
    {
    }
}

namespace Calmelia.CanSnifferModel.Messages
{
    internal static class Placeholder
    {
    }
}
