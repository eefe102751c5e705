using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DragAndDrop;

namespace CanSnifferWPF
{
    public static class CanSnifferControlsExtractor
    {
        /// <summary>
        /// Metoda zwraca listę typów wszystkich kontrolek oznaczonych atrybutem DragAndDropViewAttribute
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Type> GetControlsClasses()
        {
            return from x in LoadableTypes()
                   where x.IsDefined(typeof(DragAndDropViewAttribute), true)
                   select x;
        }

        /// <summary>
        /// The assembly's types; where WPF cannot be loaded, those that load without it.
        /// </summary>
        private static IEnumerable<Type> LoadableTypes()
        {
            try
            {
                return Assembly.GetExecutingAssembly().GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }
    }
}
