/*
 * Collects small shared public types: a callback that receives an MDX string, an enum telling how
 * a date value relates to a time value, and the interface through which code asks for an
 * R3connection.
 */
using System;

#region Public Delegates

namespace ZalviRo.Sap.Client.Data
{
    //-------------------------------------------------------------------------------------------------
    // Delegates
    //-------------------------------------------------------------------------------------------------
    public delegate void MDXEventDelegate (String mdx);
}
#endregion Public Delegates

#region Public Enums and Costants

namespace ZalviRo.Sap.Client.Data
{
    //-------------------------------------------------------------------------------------------------
    // Enum and Contants
    //-------------------------------------------------------------------------------------------------
    /// <summary>
    /// Indicates how the Date BackEnd Value is related to the Time BackEnd Value in ZalviRo.erpapp.RFC.MDXNode.DataTypeInfo
    /// </summary>
    public enum DateTimeTypeInfoEnum
           {
             /// <summary>
             /// Zero gets 0 implicitly and DateTime is set to 0, so the two are the same value and
             /// compare equal; Time is 1 and Date is 2.
             /// </summary>
             Zero 
           , DateTime = 0
           , Time
           , Date
           }

}
#endregion Public Enums and Costants

#region Public Interface for ERPConnection Provider 

namespace ZalviRo.Sap.Client.Data
{
    public interface IR3connectionProvider
    {
        R3connection GetR3connection();
    }
} 
#endregion Public Interface for ERPConnection Provider 
