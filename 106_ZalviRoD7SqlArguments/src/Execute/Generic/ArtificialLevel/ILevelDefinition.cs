
/*
 * Extends the catalog artificial-level definition with a settable factory supplying the
 * IExtractData used to fetch a sub-level's data.
 */
namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel
{
   public interface ILevelDefinition : ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition
   {
      ISubLevelExtractDataFactory SubLevelExtractDataFactory { get; set; }
   }

   public interface ISubLevelExtractDataFactory
   {
      IExtractData GetIExtractData();
   }
}
