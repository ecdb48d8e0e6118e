// Global ZalviRo Exceptions and ZalviRo Enums
namespace ZalviRo.Sap.Client.Data
{
    public enum ZalviRoSapClientDataExceptionEnum
    {
            /// <summary>
            /// Only Zero has an explicit value; the rest count up from it, from Generic at 1 to
            /// UnsupportedValueType at 6.
            /// </summary>
            Zero                          = 0
           ,Generic
           ,UnsupportedNodeType
           ,RequiredVariableNotDefined
           ,UnexpectedDimensionOrMeasureType
           ,QueryAndInfoSetInconsistency
           ,UnsupportedValueType
    }
}
