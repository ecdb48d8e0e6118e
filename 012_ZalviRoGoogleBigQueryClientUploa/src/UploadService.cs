/*
 * Exposes the BigQuery CSV upload machinery as a singleton, multi-threaded WCF service and relays
 * its progress to subscribed clients through callback channels. Client operations lazily create
 * the BigQuery service and the upload service on first use, under a shared lock, and the upload
 * schedule is wrapped so a client can force an upload. Events from the upload service and the
 * BigQuery service are logged to the event log and turned into UploadEventsArgs. When an upload
 * produces a job, the job is handed to the job watcher, whose state events reach clients the same
 * way. Client faults come back as FaultException<ServerFault>, and disposal tears down the
 * watcher, the upload service and the BigQuery service.
 */
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Security.Principal;
using ZalviRo.Google.BigQuery;
using ZalviRo.Google.BigQuery.Client.Jobs;
using ZalviRo.Google.BigQuery.Client.Jobs.Events;
using ZalviRo.Google.BigQuery.Client.Upload;
using ZalviRo.Google.BigQuery.Events;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.InfraStructure;
using ZalviRo.Google.BigQuery.Schema;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Diagnostics;
using System.IO;
using ZalviRo.Google.BigQuery.Client.Upload.Files;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Client.Upload.QUAVEVIO;
using System.Text;
using ZalviRo.Google.BigQuery.Client.Upload.WCF.Schedule;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
    /// <summary>
    /// This is a Windows Communication Foundation Service that is provided as an Alternative COM based Asynchronous Non RAW Uploader Utility that simpler to use but less complete than RAW one.
    /// It is a Windows OS Service.
    /// When it starts, it starts dedicated threads (a transient async background thread continuously scanning a folder for presence of CSV Files to upload on the local file system plus the Job Watcher Thread that deals with BigQuery Job Statuses).
    /// It also starts a WCF service that is the entry point for clients (client could be a process using an already started instance or the same process that Hosts the service).
    /// This is a Singleton and Multi-Threaded Service, operation calls from Clients are executed in parallel, callbacks from Service to clients are also executed in parallel.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UploadService : IUploadService, IDisposable
    {
        /// <summary>
        /// Guards the lazy creation of bq, uploadService and uploadTrigger and their teardown in
        /// disposeAll, so concurrent first calls build them only once.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// Service Parameters. They are passed by the Host (Ownig process) when constructing Service
        /// </summary>
        private BQServiceProviderParameters config;

        /// <summary>
        /// The bq and uploadService objects uses ZalviRo.Google.BigQuery and ZalviRo.Google.BigQuery.Client.Upload API for BigQuery Service and Uploads Logic respectively
        /// </summary>
        IBQService bq;
        /// <summary>
        /// Written out in full because the WCF contract this class implements is also named
        /// IUploadService; this field holds the inner upload engine that scans folders and submits
        /// files.
        /// </summary>
        ZalviRo.Google.BigQuery.Client.Upload.IUploadService uploadService;

        /// <summary>
        /// The jobsWatcher object uses ZalviRo.Google.BigQuery.Client.Jobs API for Job Watching logic
        /// </summary>
        private JobsStateWatcherThread jobsWatcher;

        /// <summary>
        /// list of subscribed clients. Per cleint callback channel we store the events a client subscribed to
        /// </summary>
        private ConcurrentDictionary<IUploadEvents, SubscribeTo> callbackChannels;

        /// <summary>
        /// This object controls the moment when uploading should take place (since uploading can be triggered manually by the user)
        /// </summary>
        private UploadsShouldBePerformedWithManualTriggering uploadTrigger;

        /// <summary>
        /// The logger that is used for logging Events to the Windows Event Viewer
        /// </summary>
        private Log logger;

        /// <summary>
        /// A flag to guard against parallel attempt of Disposing the service
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Leaves every field unset; config, logger, jobsWatcher and callbackChannels are only set
        /// up by the constructor that takes the host parameters.
        /// </summary>
        public UploadService()
        {
            // need this for COM support
        }

        /// <summary>
        /// To Construct Service object iand Initialize the state
        /// </summary>
        /// <param name="param">Service Parameters (they are provided by the Host)</param>
        public UploadService(object param)
        {
            // A direct cast, so a param of any other type throws InvalidCastException and the
            // service is not built.
            config = (BQServiceProviderParameters)param;
            // int.MaxValue as the per-id, per-minute cap means events written with id 0 by the
            // handlers below are not throttled by the logger.
            logger = new Log()
            {
                DefaultMaxEventsByIdAndMinute = int.MaxValue
            };
            // The watcher exists from construction, before any upload has run, so jobs from the
            // first finished upload can be added at once.
            jobsWatcher = JobsStateWatcherThread.Create(true);
            callbackChannels = new ConcurrentDictionary<IUploadEvents, SubscribeTo>();

            // All three watcher events are forwarded to clients, each under its own SubscribeTo
            // flag, so a client only gets the job events it asked for.
            jobsWatcher.OnJobStateChecked += jobsWatcher_OnJobStateChecked;
            jobsWatcher.OnJobStateChanged += jobsWatcher_OnJobStateChanged;
            jobsWatcher.OnJobCompleted += jobsWatcher_OnJobCompleted;
        }

        /// <summary>
        /// Runs when the BigQuery service is about to start an internal load job; it logs the files
        /// and job id and notifies subscribers of InternalUploadStarting. Any exception is
        /// swallowed so the upload itself is not disturbed by logging or callback failures.
        /// </summary>
        private void bq_OnInternalUpload(object sender, InternalUploadEventArgs e)
        {
            try
            {
                IList<string> filesList = null;

                // Extra carries the original list of upload settings only when it really is one;
                // anything else leaves filesList null, and subscribers then receive Files as null.
                IList<Upload.IUploadSettings> lstsetin = e.Settings.Extra as IList<Upload.IUploadSettings>;
                string filesString;
                if (lstsetin != null)
                {
                    filesList = getFilesFromSettingsList(lstsetin);
                    filesString = stringList2String(filesList);
                }
                else
                {
                    // The log still records the job id even when the files cannot be recovered
                    // from Extra.
                    filesString = "<unknown file(s)>";
                }

                try
                {
                    logger.WriteEvent(0, "Upload about to start for the following file(s)  " + Environment.NewLine + filesString + Environment.NewLine + "JobID: " + e.JobId, EventLogEntryType.Information);
                }
                catch (Exception)
                {
                }
                // Extra for clients is the Extra of the first settings in the list, or null when
                // Extra was not a settings list or the list is empty.
                callEventHandlers(new UploadEventsArgs()
                {
                    Files = filesList,
                    NumberOfRowsInEachFile = e.NumberOfRowsInEachFile,
                    SkippedFiles = null,
                    UploadState = UploadState.InternalUploadStarting,
                    UploadErrorMessage = null,
                    ProjectId = e.Settings.ProjectId,
                    DataSetId = e.Settings.DatasetOrCompleteId,
                    Table = e.Settings.Table,
                    JobProjectId = e.ProjectId,
                    JobId = e.JobId,
                    Extra = GetExtra(e.Settings.Extra as IList<Upload.IUploadSettings>),
                }, SubscribeTo.InternalUploadStarting);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fires for each upload state change; only UploadStarted is written to the event log, but
        /// every state is forwarded to FileUploadStateChanged subscribers.
        /// </summary>
        private void uploadService_OnUploadStateChanged(object sender, UploadStateChangedEventArgs e)
        {
            if (e.UploadState == UploadState.UploadStarted)
            {
                try
                {
                    logger.WriteEvent(0, "Upload has started for the following file(s)  " + Environment.NewLine + stringList2String(getFilesFromSettingsList(e.CSVFilesSettings)) + Environment.NewLine + "Skipped file(s):" + Environment.NewLine + stringList2String(getFilesFromSettingsList(e.SkippedCSVFilesSettings)), EventLogEntryType.Information);
                }
                catch (Exception)
                {
                }
            }
            try
            {
                // Project, dataset and table come from the first settings entry, so an empty or
                // null CSVFilesSettings throws here and the catch drops the notification.
                callEventHandlers(new UploadEventsArgs()
                {
                    Files = getFilesFromSettingsList(e.CSVFilesSettings),
                    SkippedFiles = getFilesFromSettingsList(e.SkippedCSVFilesSettings),
                    UploadState = e.UploadState,
                    UploadErrorMessage = e.Exception == null ? null : e.Exception.Message,
                    ProjectId = e.CSVFilesSettings[0].ProjectId,
                    DataSetId = e.CSVFilesSettings[0].DataSetId,
                    Table = e.CSVFilesSettings[0].Table,
                    JobProjectId = e.Job == null ? null : e.Job.ProjectId,
                    JobId = e.Job == null ? null : e.Job.JobId,
                    Extra = GetExtra(e.CSVFilesSettings),
                }, SubscribeTo.FileUploadStateChanged);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs success or failure of an upload batch, registers any resulting load job with the
        /// job watcher and then tells FileUploadFinished subscribers, in that order.
        /// </summary>
        private void uploadService_OnUploadFinished(object sender, UploadFinishedEventArgs e)
        {
            try
            {
                if (e.Exception == null)
                {
                    logger.WriteEvent(0, "The following file(s) was(were) uploaded: " + Environment.NewLine + stringList2String(getFilesFromSettingsList(e.CSVFilesSettings))
                                         + Environment.NewLine + "The upload job" + Environment.NewLine + "[" + (e.Job == null ? "unknown" : e.Job.JobId) + "]" + Environment.NewLine + " has started."
                                         + Environment.NewLine + "Skipped file(s):" + Environment.NewLine + stringList2String(getFilesFromSettingsList(e.SkippedCSVFilesSettings)), EventLogEntryType.Information);
                }
                else
                {
                    logger.WriteEvent(0, "The following file(s) could not be uploaded: " + Environment.NewLine + stringList2String(getFilesFromSettingsList(e.CSVFilesSettings)) + Environment.NewLine + e.Exception.Message, EventLogEntryType.Error);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // No job means nothing ran on BigQuery (for example a failed upload), so there is
                // nothing for the watcher to poll.
                if (e.Job != null)
                {
                    // The first settings' Extra is passed with the job so that client data
                    // attached to the file can travel with that job.
                    var state = new JobStateWatchSettings(GetExtra(e.CSVFilesSettings), e.Job, 10, null);
                    jobsWatcher.AddJob(state);
                }

                // Sent even when the upload failed; UploadErrorMessage then holds the exception
                // message and the job ids are null when no job exists.
                callEventHandlers(new UploadEventsArgs()
                {
                    Files = getFilesFromSettingsList(e.CSVFilesSettings),
                    SkippedFiles = getFilesFromSettingsList(e.SkippedCSVFilesSettings),
                    UploadState = UploadState.UploadFinished,
                    UploadErrorMessage = e.Exception == null ? null : e.Exception.Message,
                    ProjectId = e.CSVFilesSettings[0].ProjectId,
                    DataSetId = e.CSVFilesSettings[0].DataSetId,
                    Table = e.CSVFilesSettings[0].Table,
                    JobProjectId = e.Job == null ? null : e.Job.ProjectId,
                    JobId = e.Job == null ? null : e.Job.JobId,
                    Extra = GetExtra(e.CSVFilesSettings),
                }, SubscribeTo.FileUploadFinished);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards changes in the background upload thread's state, with any error message, to
        /// UploadThreadEvents subscribers; no file or job fields are set.
        /// </summary>
        private void uploadService_OnUploadThreadEvent(object sender, UploadThreadEventArgs e)
        {
            try
            {
                callEventHandlers(new UploadEventsArgs()
                {
                    UploadThreadState = e.State,
                    UploadErrorMessage = e.Exception == null ? null : e.Exception.Message
                }, SubscribeTo.UploadThreadEvents);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Relays each job state transition reported by the watcher, passing its exception to the
        /// UploadEventsArgs constructor and its Extra unchanged.
        /// </summary>
        private void jobsWatcher_OnJobStateChanged(object sender, JobStateChangedEventArgs e)
        {
            try
            {
                callEventHandlers(new UploadEventsArgs(e.Exception)
                {
                    JobProjectId = e.Job == null ? null : e.Job.ProjectId,
                    JobId = e.Job == null ? null : e.Job.JobId,
                    JobState = e.State,
                    JobErrorMessage = e.Exception == null ? null : e.Exception.Message,
                    Extra = e.Extra
                }, SubscribeTo.UploadJobStateChanged);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Relays every state poll of a watched job, whether or not the state changed, to
        /// UploadJobChecked subscribers.
        /// </summary>
        private void jobsWatcher_OnJobStateChecked(object sender, JobStateCheckedEventArgs e)
        {
            try
            {
                callEventHandlers(new UploadEventsArgs(e.Exception)
                {
                    JobProjectId = e.Job == null ? null : e.Job.ProjectId,
                    JobId = e.Job == null ? null : e.Job.JobId,
                    JobState = e.State,
                    JobErrorMessage = e.Exception == null ? null : e.Exception.Message,
                    Extra = e.Extra
                }, SubscribeTo.UploadJobChecked);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes an Information or Error event log entry depending on whether the finished job
        /// carries an exception, then notifies UploadJobCompleted subscribers.
        /// </summary>
        private void jobsWatcher_OnJobCompleted(object sender, JobCompletedEventArgs e)
        {
            try
            {
                if (e.Exception == null)
                {
                    logger.WriteEvent(0, "The upload job" + Environment.NewLine + "[" + (e.Job == null ? "unknown" : e.Job.JobId) + "]" + Environment.NewLine + " has completed successfully", EventLogEntryType.Information);
                }
                else
                {
                    logger.WriteEvent(0, "The upload job" + Environment.NewLine + "[" + (e.Job == null ? "unknown" : e.Job.JobId) + "]" + Environment.NewLine + " has failed. " + Environment.NewLine + e.Exception.Message, EventLogEntryType.Error);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                callEventHandlers(new UploadEventsArgs(e.Exception)
                {
                    JobProjectId = e.Job == null ? null : e.Job.ProjectId,
                    JobId = e.Job == null ? null : e.Job.JobId,
                    JobState = e.State,
                    JobErrorMessage = e.Exception == null ? null : e.Exception.Message,
                    Extra = e.Extra
                }, SubscribeTo.UploadJobCompleted);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Connectivity check: echoes the request string in lower and upper case and reports both
        /// the calling client's Windows account and the account the service thread runs under.
        /// </summary>
        public PingResponse Ping(PingRequest request)
        {
            try
            {
                PingResponse resp;
                // A null request or null string yields a response with both case fields left at
                // their defaults.
                if (request != null && request.String != null)
                {
                    resp = new PingResponse()
                    {
                        StringToLower = request.String == null ? null : request.String.ToLower(),
                        StringToUpper = request.String == null ? null : request.String.ToUpper()
                    };
                }
                else
                {
                    resp = new PingResponse();
                }
                // Mono gives no security context on a binding without security (net.tcp here); .NET's anonymous one has an empty name
                ServiceSecurityContext securityContext = ServiceSecurityContext.Current;
                // Without a security context the client name is reported as an empty string rather
                // than failing the call.
                resp.ClientUserName = securityContext == null ? string.Empty : securityContext.WindowsIdentity.Name;
                // Lets a client compare its own identity with the identity under which uploads are
                // actually performed.
                resp.ServiceThreadUserName = ZalviRo.dordelix.Security.Principal.Helper.GetCurrentUserName();
                return resp;
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends a synthetic UploadJobCompleted event with state Failed and no job ids to every
        /// subscriber of that event, without touching BigQuery.
        /// </summary>
        public void TEST()
        {
            callEventHandlers(new UploadEventsArgs()
            {
                JobState = ZalviRo.Google.BigQuery.Jobs.JobState.Failed,
            }, SubscribeTo.UploadJobCompleted);
        }

        /// <summary>
        /// Registers the caller's callback channel with an event mask; the services are created
        /// first, so a configuration or authorization failure is reported to the subscriber as a
        /// fault.
        /// </summary>
        public SubscribeClientResponse SubscribeClient(SubscribeClientRequest request)
        {
            try
            {
                ensureIntialized();
                // A request for None stores nothing, leaving any existing subscription of this
                // channel unchanged.
                if (request.What != SubscribeTo.None)
                {
                    IUploadEvents cb = OperationContext.Current.GetCallbackChannel<IUploadEvents>();
                    // Assignment replaces rather than merges: a channel already subscribed to
                    // FileUploadFinished that subscribes to UploadJobCompleted ends up with only
                    // UploadJobCompleted.
                    callbackChannels[cb] = request.What;
                }
                return new SubscribeClientResponse();
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes the requested flags from the caller's mask and drops the channel entirely once
        /// no flags remain; an unknown channel is ignored.
        /// </summary>
        public UnsubscribeClientResponse UnsubscribeClient(UnsubscribeClientRequest request)
        {
            try
            {
                ensureIntialized();
                IUploadEvents cb = OperationContext.Current.GetCallbackChannel<IUploadEvents>();
                SubscribeTo s;
                if (callbackChannels.TryGetValue(cb, out s))
                {
                    // Clears only the requested bits; for example
                    // FileUploadFinished|UploadJobCompleted minus UploadJobCompleted leaves
                    // FileUploadFinished.
                    s &= ~request.What;
                    if (s == SubscribeTo.None)
                    {
                        // An empty mask would match no event in callEventHandlers, so the entry is
                        // removed instead of kept.
                        callbackChannels.TryRemove(cb, out s);
                    }
                    else
                    {
                        callbackChannels[cb] = s;
                    }
                }
                return new UnsubscribeClientResponse();
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Queues a single CSV file for appending to the given table, passing the caller's Extra so
        /// it comes back in later events for that file.
        /// </summary>
        public AddCSVFileResponse AddCSVFile(AddCSVFileRequest request)
        {
            try
            {
                // getUploadService creates the BigQuery and upload services on first use, so this
                // call also initializes the service.
                getUploadService().AddCSVFile(request.FilePath, request.DatasetOrCompleteTableId, request.TableId, request.ProjectId, WriteFlags.WRITE_APPEND, null, request.Extra );
                // FilesSubmitted is only sent after AddCSVFile returned; if queuing throws, the
                // client gets a fault and no event.
                notifyFileSubmitted(request.FilePath, request.Extra);
                return new AddCSVFileResponse();
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Like AddCSVFile, but the caller supplies field names and types and an archive directory,
        /// and the file goes through the NSI settings path.
        /// </summary>
        public AddCSVFileResponse AddNSICSVFile(AddNSICSVFileRequest request)
        {
            try
            {
                // The field name and type lists are turned into the name/type description the NSI
                // upload needs before anything is queued.
                INameAndSqlDbTypeList nameAndTypes = NameAndSqlDbTypeList.FromFieldNamesAndDescription(request.FieldNames, request.FieldTypes);
                getUploadService().AddNSICSVFiles(nameAndTypes, new string[] { request.FilePath }, request.DatasetOrCompleteTableId, request.TableId, request.ProjectId, request.ArchiveDirectory, request.Extra);
                notifyFileSubmitted(request.FilePath, request.Extra);
                return new AddCSVFileResponse();
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Asks the upload engine for the settings it would use for a table and copies the path and
        /// table identifiers into the WCF data contract.
        /// </summary>
        public CreateSettingsResponse CreateSettings(CreateSettingsRequest request)
        {
            try
            {
                var s = getUploadService().GetCSVFileSettings(request.DatasetOrCompleteTableId, request.TableId, request.ProjectId, WriteFlags.WRITE_APPEND);
                var res = new UploadSettings()
                {
                    FilePath = s.FilePath,
                    DatasetId = s.DataSetId,
                    TableId = s.Table,
                    ProjectId = s.ProjectId
                };
                return new CreateSettingsResponse() { UploadSettings = res };
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Takes settings previously built by the client (typically from CreateSettings),
        /// optionally saves a field description for the table, and queues the file for upload.
        /// </summary>
        public AddSettingsResponse AddSettings(AddSettingsRequest request)
        {
            try
            {
                // An 'as' cast: settings of any other type give null and the next line's
                // dereference turns into a fault for the client.
                var s = request.UploadSettings as UploadSettings;
                var srv = getUploadService();

                // The description is saved before the settings are added so that it is already
                // stored for the table when the upload runs.
                if (s.FieldTypes != null)
                {
                    var desc = CSVFileDescription.FromSqlDbTypes(s.FieldTypes);
                    srv.Descriptions.SaveDescription(desc, false, s.DatasetId, s.TableId, s.ProjectId);
                }

                // Files queued this way use WRITE_APPEND and AfterUploadMode.Move.
                var settings = new UploadCSVFileSettings(srv, s.DatasetId, s.TableId, s.ProjectId, WriteFlags.WRITE_APPEND, true, s.FilePath, AfterUploadMode.Move);
                settings.FieldTypes = s.FieldTypes;
                settings.FieldCompatibilityCheckMode = s.FieldCompatibilityCheckMode;
                srv.AddUploadSettings(settings);
                object extra = null;
                // This path has no client Extra, so subscribers receive FilesSubmitted with Extra
                // null.
                notifyFileSubmitted(s.FilePath, extra);
                // Returns the file path in upper case, for example c:\data\a.csv gives
                // C:\DATA\A.CSV.
                return new AddSettingsResponse() { TESTSTRING = s.FilePath.ToUpper() };
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Asks for an upload at the next schedule check instead of waiting for the configured
        /// interval.
        /// </summary>
        public PerformUploadsResponse PerformUploadsASAP(PerformUploadsRequest request)
        {
            try
            {
                ensureIntialized();
                // uploadTrigger is only created inside getUploadService, which is why
                // ensureIntialized must run first.
                uploadTrigger.Trigger();
                return new PerformUploadsResponse();
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns a table's metadata (ids, size, row count and timestamps) from BigQuery.
        /// </summary>
        public GetTableResponse GetTable(GetTableRequest request)
        {

            try
            {
                ensureIntialized();

                // GetColumns supplies the table metadata copied into the response below.
                var x = getBigQuery().GetColumns(request.DatasetOrCompleteTableId, request.TableId, request.ProjectId);

                return new GetTableResponse()
                {
                    ProjectId = x.ProjectId,
                    DatasetId = x.DatasetId,
                    TableId = x.TableId,
                    NumBytes = x.NumBytes,
                    NumRows = x.NumRows,
                    CreationTime = x.CreationTime,
                    LastModifiedTime = x.LastModifiedTime
                };

            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Drops the given table through the BigQuery service; the identifiers are passed as
        /// received.
        /// </summary>
        public DropResponse DropTable(DropRequest request)
        {

            try
            {
                ensureIntialized();

                getBigQuery().DropTable(request.DatasetOrCompleteTableId, request.TableId, request.ProjectId);

                return new DropResponse();
            }
            catch (Exception ex)
            {
                handleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Forces the lazy creation of the BigQuery service, the upload service and the upload
        /// trigger; the returned upload service is discarded.
        /// </summary>
        private void ensureIntialized()
        {
            getUploadService();
        }

        /// <summary>
        /// Wraps a single path in a list and notifies FilesSubmitted subscribers with the caller's
        /// Extra.
        /// </summary>
        private void notifyFileSubmitted(string filePath, object extra)
        {
            IList<string> csvFiles = new List<string>();
            csvFiles.Add(filePath);
            callEventHandlers(new UploadEventsArgs()
            {
                Files = csvFiles,
                Extra = extra,
            }, SubscribeTo.FilesSubmitted);
        }

        /// <summary>
        /// Handles internal exception by transforming it to a Fault Exception that will be marshalled back to Client
        /// Remark: Standard Exceptions are not marshalled back to client
        /// </summary>
        /// <param name="ex">The expcetion to wrap into a FaultException</param>
        private void handleException(Exception ex)
        {
            // Always throws; the fault carries the original exception type and message so the
            // client sees a typed fault rather than a generic communication error.
            throw new FaultException<ServerFault>(new ServerFault(ex.GetType()) { Message = ex.Message });
        }


        /// <summary>
        /// Retrieves the bq object (that is used to interact with GO BigQuery API) and create it if it is not already created
        /// </summary>
        /// <returns></returns>
        private IBQService getBigQuery()
        {
            // Computed outside the try so it can be used in the debug output written when creation
            // fails.
            string processName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToLower();

            try
            {
                // Every caller of getBigQuery goes through this lock, so exactly one BQ service is
                // built even when several client calls arrive together; getUploadService calls it
                // while already holding lockObj, which works because C# locks are reentrant.
                lock (lockObj)
                {
                    // Certificate authorization is used when Certificate and ServiceAccountEmail
                    // are non-empty and Password is non-null; otherwise the refresh-token path
                    // below is taken.
                    if (bq == null)
                    {
                        // Setup BQ provider
                        if (!String.IsNullOrEmpty(config.Certificate) && !String.IsNullOrEmpty(config.ServiceAccountEmail) && config.Password != null)
                        {
                            // Certificate:
                            ZalviRo.dordelix.Misc.Helper.OutputDebugString(processName + ", UploadService: Using Certificate based Authorization.\n");
                            bq = BQServiceProvider.GetBQService(config.ProjectId, config.Certificate, config.ServiceAccountEmail, config.Password);
                        }
                        else
                        {
                            // Refresh token only (no certificate specified):
                            string msg = "Certificates Parameters are not defined";
                            // With the refresh token disabled and no certificate there is no way
                            // to authorize, so creation fails.
                            if (config.DisableRefreshToken)
                            {
                                throw new Exception(msg + " and Refresh Token is disabled. Can't go on.");
                            }
                            if (string.IsNullOrEmpty(config.ClientId))
                            {
                                // fail fast
                                throw new Exception(msg + " and ClientId is not defined. Can't go on.");
                            }
                            // Only a null ClientSecret is rejected here; an empty string passes
                            // this check.
                            if (config.ClientSecret == null)
                            {
                                // fail fast
                                throw new Exception(msg + " and ClientId is defined but ClientSecret is not. Can't go on.");
                            }

                            // DisableGetAuthorizationImplementation is set so that no interactive
                            // authorization is attempted, since a Windows service has no user to
                            // ask.
                            IAuthorizationHelper authorizationHelper = new AuthorizationHelper(null)
                            {
                                DisableGetAuthorizationImplementation = true
                            };
                            // The helper is wrapped so refresh tokens are managed under the
                            // configured DdiConfigurationName, with no process-name qualifier.
                            authorizationHelper = new AuthorizationHelperWithRefreshTokenManagement(authorizationHelper, config.DdiConfigurationName, null /* no Process Name qualifier */);

                            ZalviRo.dordelix.Misc.Helper.OutputDebugString(processName + ", UploadService: Using Refresh Token ONLY based Authorization (no GUI displayed).\n");
                            bq = BQServiceProvider.GetBQService(config.ProjectId,
                                                                config.ClientId,
                                                                config.ClientSecret,
                                                                null /* the user is never asked for an authorization code */,
                                                                authorizationHelper,
                                                                null /* no user email id for service account*/);
                        }

                        // Subscribed only when bq is first created, so the handler is attached
                        // once per BQ service instance.
                        bq.OnInternalUpload += bq_OnInternalUpload;
                    }
                    return bq;
                }
            }
            catch (Exception ex)
            {
                // The failure is written as debug output and rethrown unchanged, so the calling
                // operation turns it into a fault.
                ZalviRo.dordelix.Misc.Helper.OutputDebugString("ZalviRo.Google.BigQuery.Client.Upload.WCF.UploadService.getBigQuery() failed\n");
                ZalviRo.dordelix.Misc.Helper.OutputDebugString(processName + ": " + ex.Message + "\n");
                throw;
            }
        }

        /// <summary>
        /// Retrieves (uploadService and creates it if it is not already created) the IUploadService object which is used in turn to access BigQuery API
        /// </summary>
        /// <returns></returns>

        private ZalviRo.Google.BigQuery.Client.Upload.IUploadService getUploadService()
        {
            // Holding lockObj across the whole creation keeps bq, uploadService and uploadTrigger
            // consistent with each other for concurrent first calls.
            lock (lockObj)
            {
                // Both objects are checked, so the upload service is also built when it is missing
                // but bq already exists (for example after GetTable created only bq).
                if (bq == null || uploadService == null)
                {
                    // The interval passed is config.UploadIntervalInMinutes.
                    IUploadsShouldBePerformed uploadSchedule = new ZalviRo.Google.BigQuery.Client.Upload.Schedule.UploadsShouldBePerformed(config.UploadIntervalInMinutes);
                    // The schedule is wrapped so that PerformUploadsASAP can force the next
                    // schedule check to return true, while normal checks fall through to the
                    // interval schedule.
                    uploadTrigger = new UploadsShouldBePerformedWithManualTriggering(uploadSchedule);
                    // This local shadows the bq field; getBigQuery still stores the shared
                    // instance in the field.
                    IBQService bq = getBigQuery();
                    // The upload engine scans config.FilesPath every ScanIntervalInSeconds and
                    // consults uploadTrigger to decide when to upload.
                    uploadService = UploadServiceProvider.GetUploadService(bq, config.FilesPath, config.ScanIntervalInSeconds, uploadTrigger);

                    // Handlers are attached right after creation so events from the first scan are
                    // already relayed.
                    uploadService.OnUploadStateChanged += uploadService_OnUploadStateChanged;
                    uploadService.OnUploadFinished += uploadService_OnUploadFinished;
                    uploadService.OnUploadThreadEvent += uploadService_OnUploadThreadEvent;
                }
                return uploadService;
            }
        }

        /// <summary>
        /// Disposes the job watcher, then the upload service, then the BigQuery service, and nulls
        /// each field so a second pass does nothing; the upload service is built on bq, so bq goes
        /// last.
        /// </summary>
        private void disposeAll()
        {
            lock (lockObj)
            {
                // Stopping the watcher first ends job polling before the services it reports on
                // are torn down.
                if (jobsWatcher != null)
                {
                    jobsWatcher.Dispose();
                    jobsWatcher = null;
                }

                if (uploadService != null)
                {
                    uploadService.Dispose();
                    uploadService = null;
                }

                if (bq != null)
                {
                    bq.Dispose();
                    bq = null;
                }
            }
        }

        /// <summary>
        /// Joins the items with a newline after each one, for example ["a.csv", "b.csv"] gives
        /// "a.csv\nb.csv\n"; null gives an empty string.
        /// </summary>
        private static string stringList2String(IList<string> lst)
        {
            if (lst == null)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (var st in lst)
            {
                sb.Append(st);
                sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Collects file paths from mixed settings: NSI settings contribute all of their FilesPath
        /// entries, regular CSV settings their single FilePath, other kinds are ignored. A null
        /// list gives an empty list, never null.
        /// </summary>
        private static IList<string> getFilesFromSettingsList(IList<Upload.IUploadSettings> settingsList)
        {
            List<string> files = new List<string>();
            if (settingsList != null)
            {
                foreach (var setting in settingsList)
                {
                    // The NSI type is tested first, and its paths are added in place of any
                    // regular FilePath.
                    var settingQUAVEVIO = setting as UploadNSICSVFileSettings;
                    if (settingQUAVEVIO != null)
                    {
                        files.AddRange(settingQUAVEVIO.FilesPath);
                    }
                    else
                    {
                        var settingRegular = setting as UploadCSVFileSettings;
                        if (settingRegular != null)
                        {
                            files.Add(settingRegular.FilePath);
                        }
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// Client Extra is taken from the first settings entry only; for a batch of several files
        /// the others' Extra values are not reported.
        /// </summary>
        private static object GetExtra(IList<Upload.IUploadSettings> settingsList)
        {
            if (settingsList == null || settingsList.Count <= 0)
            {
                return null;
            }

            return settingsList[0].Extra;
        }

        private void generateDESCFile()
        {
        }

        /// <summary>
        /// Delivers an event to every subscribed channel whose mask contains all bits of 'what',
        /// and removes channels whose callback threw.
        /// </summary>
        private void callEventHandlers(UploadEventsArgs args, SubscribeTo what)
        {
            args.SubscribedEvent = what;
            // Failed channels are collected and removed after the loop rather than inside it, so
            // the enumeration is not changed while it runs.
            List<IUploadEvents> outOfDateChannels = new List<IUploadEvents>();
            foreach (var cbkp in callbackChannels)
            {
                try
                {
                    // For example a channel subscribed to FileUploadFinished|UploadJobCompleted
                    // matches an UploadJobCompleted event but not FilesSubmitted.
                    if ((cbkp.Value & what) == what)
                    {
                        cbkp.Key.OnServerEvent(args);
                    }
                }
                catch (Exception)
                {
                    // age out aoutdated clients
                    outOfDateChannels.Add(cbkp.Key);
                }
            }

            // Any exception from a callback removes the channel for good, and that client must
            // subscribe again to receive events.
            foreach (var ch in outOfDateChannels)
            {
                SubscribeTo s;
                callbackChannels.TryRemove(ch, out s);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose everyhitng (threads and services) we would have constructed during Service CTOR
        /// </summary>
        public void Dispose()
        {
            // in order to support clients able to Dispose explicitly the service object, we guard the logic
            // against being run twice
            if (!disposed)
            {
                // Exceptions from disposeAll are swallowed so Dispose never throws back to the
                // host or client.
                try
                {
                    disposeAll();
                }
                catch (Exception)
                {
                }
                // Set even when disposeAll threw, so a later Dispose call does not retry teardown.
                disposed = true;
            }
        }

        #endregion
    }
}
