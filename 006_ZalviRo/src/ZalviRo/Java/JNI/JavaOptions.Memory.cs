using System;

namespace ZalviRo.Java.JNI
{
public partial class JavaOptions
{
    /// <summary>
    /// Path of the JVM library to load; empty lets the bridge use its default.
    /// </summary>
    public string JvmPath { get; set; }

    public int DefineMaxMemoryInMB(int MBmaxmem){
        this.Add("-Xmx" + MBmaxmem.ToString() + "m");
        return MBmaxmem;
    }

    /// <summary>
    /// The minimum heap is kept at or below the maximum already defined.
    /// </summary>
    public int DefineMinMemoryInMB(int MBminmem, int maxmem){
        if (maxmem > 0 && MBminmem > maxmem)
            MBminmem = maxmem;
        this.Add("-Xms" + MBminmem.ToString() + "m");
        return MBminmem;
    }

    /// <summary>
    /// gc names a collector option as in UseG1GC, e.g. "UseParallelGC".
    /// </summary>
    public void SelectGC(string gc){
        this.Add("-XX:+" + gc.Trim());
    }

    /// <summary>
    /// A share of the physical memory, counted at most up to maxBytes, in MB.
    /// </summary>
    private int prPercentToMB(int percentOfPhysicalMemory, ulong maxBytes){
        ulong physical = new global::Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
        ulong bytes = Math.Min(physical, maxBytes) / 100UL * (ulong)percentOfPhysicalMemory;
        return (int)(bytes / 1024UL / 1024UL);
    }
}
}
