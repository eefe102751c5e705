/*
 * Stands for the outside dashboard library (DragAndDropLib): the attributes that mark a view model
 * as a dashboard control, name its view, palette label, style and palette block, and mark the
 * properties the dashboard's property panel shows and the editor it uses for each.
 */
using System;

namespace DragAndDrop
{
    /// <summary>
    /// Marks a property that the dashboard's property panel shows and lets the user edit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UserEditableAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the PropertyEditor control the property panel creates for the property; the panel
    /// binds the editor's Value to the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(Type editorType)
        {
            EditorType = editorType;
        }

        public Type EditorType { get; private set; }
    }

    /// <summary>
    /// Marks a view model as a dashboard control: View is the control type shown on the canvas,
    /// Name the palette label, Style the key of a style resource for the view (empty for none).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DragAndDropViewAttribute : Attribute
    {
        public Type View { get; set; }

        public string Name { get; set; }

        public string Style { get; set; }
    }

    /// <summary>
    /// Names the resource key of the block that represents the control in the palette (nothing
    /// here reads it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DragAndDropBlockRepresentationAttribute : Attribute
    {
        public DragAndDropBlockRepresentationAttribute(string key)
        {
        }
    }
}
