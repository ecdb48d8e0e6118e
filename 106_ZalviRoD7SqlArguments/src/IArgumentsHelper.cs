/*
 * Tests whether a path names an argument or an argument table.
 */
namespace ZalviRo.D7Sql.Arguments
{
   public interface IArgumentsHelper
   {
      #region Methods

      bool IsArgument(string path);

      bool IsArgumentTable(string path);

      #endregion
   }
}
