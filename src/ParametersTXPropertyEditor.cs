/*
 * Provides a property-grid inline editor whose template is the "DictionaryTXParameters"
 * DataTemplate, taken from its own PropertieEditorResources instance when constructed.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
namespace CanSnifferWPF
{
    public class ParametersTXPropertyEditor : PropertyValueEditor
    {
        private PropertieEditorResources _propertieEditorResources = new PropertieEditorResources();
        public ParametersTXPropertyEditor()
        {
            InlineEditorTemplate = _propertieEditorResources["DictionaryTXParameters"] as DataTemplate;
        }
    }
}
