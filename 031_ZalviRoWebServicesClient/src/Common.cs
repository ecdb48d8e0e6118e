/*
 * Shared constants used across the client.
 */
namespace ZalviRo.Web.Services.Client
{
    public class Common
    {
        public const string PropertiesPrefix = "properties";
        public const string ParametersPrefix = "parameters";
        /// <summary>
        /// The three prefixes start node paths when method properties, parameters and the return
        /// value are mapped by index and path.
        /// </summary>
        public const string ReturnValuePrefix = "returnvalue";

        public const string PropertiesRootNodeName = "Properties";
        public const string ReturnValueRootNodeName = "ReturnValue";

        /// <summary>
        /// Argument-table checks match names whose second dot-separated part is this text,
        /// optionally in double quotes.
        /// </summary>
        public const string OutputTableName = "<output>";

        /// <summary>
        /// Array size used whenever no other size is passed, for example to build a two-element
        /// array by default.
        /// </summary>
        public const int DefaultArraySize = 2;
    }
}
