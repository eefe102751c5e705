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
            IEnumerable<Type> list = from x in Assembly.GetExecutingAssembly().GetTypes()
                                     where x.GetCustomAttributes(typeof(DragAndDropViewAttribute), true).Length > 0
                                     select x;

            return list;
        }
    }
}
