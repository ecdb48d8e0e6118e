/*
 * A list of JVM option strings with helpers that append options to it. Memory limits given as a
 * percentage of physical memory are converted to megabytes and then passed to the megabyte-based
 * definers. The Dispose pattern's cleanup step is empty.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Java.JNI
{
public partial class JavaOptions : List<String>, IDisposable
{
    #region Public interface
            

        public int DefineMaxMemoryInMBByPercentage(int percentOfPhysicalMemory){
            // The second argument is 4294967296 bytes (2^32, i.e. 4 GiB), passed to prPercentToMB
            // along with the percentage.
            int MBmaxmem = prPercentToMB(percentOfPhysicalMemory, 4294967296UL);
            return DefineMaxMemoryInMB(MBmaxmem);
        }
        public int DefineMinMemoryInMBByPercentage(int percentOfPhysicalMemory, int maxmem){
            // Despite its name, this local holds the minimum size; maxmem is passed unchanged to
            // DefineMinMemoryInMB.
            int MBmaxmem = prPercentToMB(percentOfPhysicalMemory, 4294967296UL);
            return DefineMinMemoryInMB(MBmaxmem, maxmem);
        }

        public void UseG1GC(){
                // Appends the flag on every call, so repeated calls add duplicate entries.
                this.Add("-XX:+UseG1GC");
        }

    #endregion

    #region IDisposable
        private void prDispose()
        {
        }

        #region Standard Implementation
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            //free all managed stuff
            prDispose();
        }
        else
        {
        }
    }

    public void Dispose()
    {
        // Ordinary code:
        Dispose(true);
        GC.SuppressFinalize(this);
    }
        #endregion
    #endregion
}
}
