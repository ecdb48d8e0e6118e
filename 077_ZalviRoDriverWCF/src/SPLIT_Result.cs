/*
 * Result type with one settable string property, strval.
 */
namespace ZalviRo.Driver.WCF
{
    public class SPLIT_Result
    {
        public string strval { get; set; }
    }
}
