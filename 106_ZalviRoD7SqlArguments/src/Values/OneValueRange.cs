/*
 * Holds untyped Low and High bounds; converting a single value sets both bounds to it.
 */
namespace ZalviRo.D7Sql.Arguments.Values
{
    public class OneValueRange
    {
        public object Low { get; set; }
        public object High { get; set; }
    }
}
