/*
 * Declares the handler signature for internal upload events carrying InternalUploadEventArgs.
 */
using System.Runtime.ConstrainedExecution;

namespace ZalviRo.Google.BigQuery.Events
{
    public delegate void InternalUploadEventHandler(object sender, InternalUploadEventArgs e);


}
