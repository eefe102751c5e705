namespace CanSnifferWPF
{
    /// <summary>
    /// Defines a contract for cloaning objects
    /// </summary>
    public interface ICloner
    {
        /// <summary>
        /// Clones an object
        /// </summary>
        /// <param name="toBecloned">Object to be cloned</param>        
        /// <param name="constructorParams">Constructor parameters in order</param>
        /// <returns>A cloned object</returns>
        object Clone(object toBecloned, params object[] constructorParams);
    }
}
