using System;

namespace DVBLL
{
    /// <summary>How the engine fills a parameter itself (rows, pages, job sequence) rather than the user.</summary>
    public enum DVParamTypeUpdate
    {
        None,
        ActualRowNumber,
        FormPage,
        PageSize,
        JobSequence
    }

    /// <summary>A parameter of a menu item the engine runs.</summary>
    [Serializable]
    public partial class DVParam
    {
        public string ParamName { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>The value as the user typed it (before conversion).</summary>
        public string ValueToUse { get; set; }
        public bool Visible { get; set; }
        public bool Ignore { get; set; }
        public DVParamTypeUpdate TypeUpdate { get; set; }

        /// <summary>The value that stands for "ignore this parameter".</summary>
        public const string IgnoreValue = "*";

        public bool IsValueIgnore()
        {
            return Value == IgnoreValue;
        }

        public void SetValue(string value)
        {
            Value = value;
            ValueToUse = value;
        }

        public DVParam Clone()
        {
            return (DVParam)MemberwiseClone();
        }
    }
}
