// Stand-in for System.Linq.Dynamic (the Dynamic LINQ sample library, not served here). It holds only
// the member that 097's TypeGenerator calls and hands the parsing on to the served package
// System.Linq.Dynamic.Core; a dictionary given as the last value names the expression's outside symbols.
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace System.Linq.Dynamic
{
    public static class DynamicExpression
    {
        public static Expression Parse(Type resultType, string expression, params object[] values)
        {
            return DynamicExpressionParser.ParseLambda(ParsingConfig.Default, false, new ParameterExpression[0], resultType, expression, values).Body;
        }
    }
}
