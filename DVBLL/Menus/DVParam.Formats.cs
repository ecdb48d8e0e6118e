namespace DVBLL
{
    public partial class DVParam
    {
        /// <summary>How the engine takes date, time and timestamp values (invariant culture, as its SQL driver writes them).</summary>
        public const string DateFormat = "yyyy-MM-dd";
        public const string TimeFormat = "HH:mm:ss";
        public const string TimestampFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
