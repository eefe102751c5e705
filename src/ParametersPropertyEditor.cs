/*
 * Provides a property-grid inline editor whose template is the "ParametersInLineEditor"
 * DataTemplate, taken from its own PropertieEditorResources instance when constructed.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
namespace CanSnifferWPF
{
    public class ParametersPropertyEditor : PropertyValueEditor
    {
        private PropertieEditorResources _propertieEditorResources = new PropertieEditorResources();
        public ParametersPropertyEditor()
        {
            InlineEditorTemplate = _propertieEditorResources["ParametersInLineEditor"] as DataTemplate;
        }
    }
}
