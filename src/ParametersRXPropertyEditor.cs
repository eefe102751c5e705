/*
 * Provides a property-grid inline editor whose template is the "DictionaryRXParameters"
 * DataTemplate, taken from its own PropertieEditorResources instance when constructed.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
namespace CanSnifferWPF
{
    public class ParametersRXPropertyEditor : PropertyValueEditor
    {
        private PropertieEditorResources _propertieEditorResources = new PropertieEditorResources();
        public ParametersRXPropertyEditor()
        {
            InlineEditorTemplate = _propertieEditorResources["DictionaryRXParameters"] as DataTemplate;
        }
    }
}
