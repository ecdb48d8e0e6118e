/*
 * Supplies the text of a trace message for an enum id and its arguments.
 */
using System;

namespace ZalviRo.dordelix.Diagnostics
{
    public interface ITraceHelperMsgProvider
    {
        string GetMessage(Enum id, object[] data);        
    }
}
