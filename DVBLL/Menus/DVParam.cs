using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.RENRINO.Project;

namespace DVBLL
{
    /// <summary>How the engine fills a parameter itself (rows, pages, job sequence) rather than the user.</summary>
    public enum DVParamTypeUpdate
    {
        None,
        ActualRowNumber,
        FormPage,
        PageSize,
        JobSequence,
        /// <summary>The list of values is asked of the engine once, when first opened.</summary>
        OnLoad,
        /// <summary>The list of values is asked of the engine each time it is opened.</summary>
        OnDemand
    }

    /// <summary>Whether the user picks the parameter's value from a list of values, and how many.</summary>
    public enum DVParamSelectionType
    {
        None,
        MUST_Select_AND_SELECT_ONLY_One_Value,
        CAN_Select_Several_Values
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
        public string Title { get; set; }
        public DVParamDataType DataType { get; set; }
        public DVParamSelectionType SelectionType { get; set; }
        /// <summary>Whether the user may type the value.</summary>
        public bool Edit { get; set; }
        /// <summary>The default value is a formula over the parameters before it (the engine recomputes it).</summary>
        public bool IsDefaultValueFormula { get; set; }
        /// <summary>The list's entries are "value|text...": the first column (the value) is not shown.</summary>
        public bool FirstColumnListHidden { get; set; }
        /// <summary>The list of values the engine gave (null until asked), each entry "value|text...".</summary>
        public List<string> ListValues { get; set; }

        /// <summary>The value that stands for "ignore this parameter".</summary>
        public const string IgnoreValue = ZalviRoParameters.Ignore;

        public bool IsValueIgnore()
        {
            return Value == IgnoreValue;
        }

        public bool IsDefaultValueIgnore() { return DefaultValue == IgnoreValue; }
        public bool IsValueAuto() { return Value == ZalviRoParameters.Auto; }
        public bool IsDefaultValueAuto() { return DefaultValue == ZalviRoParameters.Auto; }
        public void SetValueToDefaultValue() { SetValue(DefaultValue); }

        public string ValueToDisplay { get { return Value; } }
        /// <summary>The value a task keeps: as the user typed it, so that a formula is worked out at each run.</summary>
        public string ValueForJob { get { return ValueToUse; } }

        public bool ListValuesIsLoaded() { return ListValues != null; }
        public int ListValuesCount { get { return ListValues == null ? 0 : ListValues.Count; } }

        /// <summary>The value of entry i: its first column.</summary>
        public string GetValueToUse(int i)
        {
            return ZalviRoParameters.SplitValues(ListValues[i])[0];
        }

        /// <summary>The text of entry i: the whole entry, or its columns after the first when that one is hidden.</summary>
        public string GeValueToDisplay(int i)
        {
            if (!FirstColumnListHidden)
                return ListValues[i];
            string first, thelast;
            ZalviRoParameters.GetFirstAndThelastValues(ListValues[i], out first, out thelast);
            return thelast;
        }

        /// <summary>The value becomes the list of the chosen entries' values.</summary>
        public void SetValueToListValues(int[] indices)
        {
            SetValue(ZalviRoParameters.BuildList(indices.Select(GetValueToUse).ToArray()));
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
