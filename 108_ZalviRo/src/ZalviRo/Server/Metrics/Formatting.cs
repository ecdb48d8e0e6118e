/*
 * Output formats; None and Default both equal Nagios, value 0.
 */
namespace ZalviRo.Server.Metrics
{
    public enum Formatting
    {
        None = Default,
        Default = Nagios,
        Nagios = 0,
        Json,
        Sql,
        ExecSql,
        Real
    }
}
