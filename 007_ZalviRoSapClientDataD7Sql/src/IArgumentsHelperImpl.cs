/*
 * Subclasses the same-named D7Sql arguments helper in this namespace, adding no members or
 * behavior.
 */
namespace ZalviRo.Sap.Client.Data.D7Sql
{
   public class IArgumentsHelperImpl : ZalviRo.D7Sql.Arguments.IArgumentsHelperImpl
   {
      public IArgumentsHelperImpl()
         : base()
      {
      }
   }
}
