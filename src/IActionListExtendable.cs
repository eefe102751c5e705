/*
 * Lists three kinds of list change, Delete, Move and Insert, numbered 0 to 2, and a contract whose
 * two methods each get one item and the current items.
 */
using System;
using System.Collections.Generic;

namespace CanSnifferWPF
{
    public enum ActionType
    {
        Delete = 0,
        Move,
        Insert        
    }

    /// <summary>
    /// Responsible for performing a dependent list, that is being updated by extra actions which depend on current items( for example: FrameFieldsLength and FrameFields)
    /// </summary>
    public interface IListExtendable
    {
       void PerformDeleteAction(object item, IEnumerable<Object> currentItems);   
       void PerformAddAction(object item, IEnumerable<Object> currentItems);   
    }
}
