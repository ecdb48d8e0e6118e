using System;
using System.Diagnostics;

namespace ZalviRo.Server.Metrics
{
    /// <summary>A process found by id (e.g. the web worker whose pid a site stores), reported under DisplayName.</summary>
    public class ProcessIdProviderAndDisplayName
    {
        public string DisplayName { get; set; }
        public Func<int> GetProcessId { get; set; }
    }

    /// <summary>A performance counter with the name it is reported under.</summary>
    public class PerformanceCounterAndDisplayName : IDisposable
    {
        public string DisplayName { get; private set; }
        public PerformanceCounter Counter { get; private set; }

        public PerformanceCounterAndDisplayName(string displayName, string categoryName, string counterName, string instanceName, bool readOnly)
        {
            DisplayName = displayName;
            Counter = new PerformanceCounter(categoryName, counterName, instanceName, readOnly);
        }

        public void Dispose()
        {
            Counter.Dispose();
        }
    }
}
