/*
 * Kinds of error in an index definition: wrong keyword, missing, empty or duplicate names, second
 * clustered index, field missing before DollarI.
 */
namespace ZalviRo.TabularData.OrmCache.Indexes
{
    public enum IndexDefinitionExceptionType
    {
        Generic,
        WrongKeyword,
        AtLeastIndexNamePlusOneFieldNameExpected,
        EmptyIndexName,
        EmptyFieldName,
        DuplicateFieldName,
        DuplicateIndexName,
        ClusteredIndexAlreadyDefined,
        AtLeastOneFieldNameExpectedBeforeDollarI,
    }
}
