
/*
 * Int-backed error codes, grouped as data errors (Generic to UnsupportedValueType, 1 to 4) and
 * ExtractData (5), with Zero as 0.
 */
namespace ZalviRo.D7Sql.Arguments
{
   public enum CnDD7SqlArgumentsExceptionEnum : int
   {
      #region Errors

      #region Data

      Zero = 0,
      Generic = 1,
      ValueConversion = 2,
      UnknownValueType = 3,
      UnsupportedValueType = 4,

      #endregion
      #region ExtractData

      ExtractData = 5,

      #endregion

      #endregion
   }
}
