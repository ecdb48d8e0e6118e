namespace ZalviRo.Server.Metrics
{
    /// <summary>The text written after a Measure's value for its unit.</summary>
    public interface IUnitsText
    {
        string GetText(UnitType unit);
    }

    /// <summary>Units of the monitoring status line (performance data: %, s, ms, B, KB, MB, GB, c).</summary>
    public class NagiosUnitsText : IUnitsText
    {
        public static readonly NagiosUnitsText Instance = new NagiosUnitsText();

        public string GetText(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Percentage: return "%";
                case UnitType.Seconds: return "s";
                case UnitType.Milliseconds: return "ms";
                case UnitType.Bytes: return "B";
                case UnitType.KileBytes: return "KB";
                case UnitType.MegaBytes: return "MB";
                case UnitType.GigaBytes: return "GB";
                case UnitType.Counter: return "c";
                default: return string.Empty;
            }
        }
    }
}
