namespace CanSnifferWPF
{
    /// <summary>
    /// Defines the requirement of having a "Text" property.
    /// </summary>
    public interface ITextable
    {
        /// <summary>
        ///  A string which is shown in a GUI.
        /// </summary>
        string Text { get; set; }       
    }
}
