/*
 * Numeric codes naming database engine editions; zero stands for an unknown edition.
 */
namespace ZalviRo.Data.SqlServer
{
    public enum EngineEdition
    {
        Unknown = 0,
        Personal = 1,
        Standard = 2,
        Enterprise = 3,
        Express = 4,
        Azure = 5
    }
}
