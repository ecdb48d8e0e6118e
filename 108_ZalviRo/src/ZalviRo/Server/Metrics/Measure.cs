using System;
using System.Globalization;

namespace ZalviRo.Server.Metrics
{
    /// <summary>
    /// One figure of a report with its unit; the thresholds (warning, critical, minimum, maximum)
    /// are shown to monitoring tools only when set.
    /// </summary>
    public abstract class Measure
    {
        public UnitType Unit { get; set; }

        [global::Newtonsoft.Json.JsonIgnore]
        public abstract object Data { get; }

        public string ToString(IUnitsText unitsText)
        {
            return Convert.ToString(Data, CultureInfo.InvariantCulture) + unitsText.GetText(Unit);
        }

        public override string ToString()
        {
            return Convert.ToString(Data, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A threshold of a Measure; a plain value converts to it.</summary>
    public class MeasureValue<T> where T : struct
    {
        public T Data { get; set; }

        public static implicit operator MeasureValue<T>(T value)
        {
            return new MeasureValue<T> { Data = value };
        }

        public override string ToString()
        {
            return Convert.ToString(Data, CultureInfo.InvariantCulture);
        }
    }

    public class Measure<T> : Measure where T : struct
    {
        public T Value { get; set; }

        public override object Data { get { return Value; } }

        [global::Newtonsoft.Json.JsonIgnore]
        public MeasureValue<T> UnserializedWarningValue { get; set; }
        [global::Newtonsoft.Json.JsonIgnore]
        public MeasureValue<T> UnserializedCriticalValue { get; set; }
        [global::Newtonsoft.Json.JsonIgnore]
        public MeasureValue<T> UnserializedMinimumValue { get; set; }
        [global::Newtonsoft.Json.JsonIgnore]
        public MeasureValue<T> UnserializedMaximumValue { get; set; }

        public T? WarningValue { get { return UnserializedWarningValue?.Data; } }
        public T? CriticalValue { get { return UnserializedCriticalValue?.Data; } }
        public T? MinimumValue { get { return UnserializedMinimumValue?.Data; } }

        [global::Newtonsoft.Json.JsonIgnore]
        public MeasureValue<T> MaximumValue { get { return UnserializedMaximumValue; } }

        [global::Newtonsoft.Json.JsonProperty("MaximumValue")]
        T? SerializedMaximumValue { get { return UnserializedMaximumValue?.Data; } }
    }
}
