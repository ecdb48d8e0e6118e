/*
 * Enumerates repository error kinds; Generic is listed first, so it is zero and the default value.
 */
namespace ZalviRo.Configuration.Repositories
{
    public enum RepositoryExceptionExceptionEnum
    {
        Generic,
        NoConfigData,
        InvalidXML,
        NoSqlServerNativeClientFound,
    }
} // namespace ZalviRo.Configuration.Repositories
