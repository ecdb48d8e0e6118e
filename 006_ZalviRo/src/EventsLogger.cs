/*
 * Static helpers that log the main Java environment's lifecycle (creation, destruction and
 * creation errors) by passing fixed texts to LogInformation and LogError. The class also carries
 * the IDisposable pattern, whose managed cleanup step is empty.
 */
using System;

partial class EventsLogger : IDisposable
{
    /// <summary>
    /// Static source name kept by the partial class; none of the members shown here read it.
    /// </summary>
    private static string m_st_source = "ZalviRo.Java.JNI";
    #region public void interface

        #region Main Java environment
            public static void LogMainJavaEnvCreated()
            {
                LogInformation("Main Java Environment created.");
            }
            public static void LogMainJavaEnvDestroyed()
            {
                LogInformation("Main Java Environment destroyed.");
            }
            public static void LogMainJavaEnvCreationError(Exception ex)
            {
                // Only the exception's Message is forwarded, so its type, stack trace and inner
                // exceptions do not reach the log.
                LogMainJavaEnvCreationError(ex.Message);
            }
            public static void LogMainJavaEnvCreationError(string msg)
            {
                // The text is a prefix plus msg, e.g. msg "x" logs "Main Java Environment creation
                // error. x".
                LogError("Main Java Environment creation error. " + msg);
            }
        #endregion
    #endregion
    #region IDisposable

        private void prDispose()
        {
        }

        #region Standard Implementation
    protected virtual void Dispose(bool disposing)
    {


        // disposing is true only when reached through Dispose(); the false branch does nothing.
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
