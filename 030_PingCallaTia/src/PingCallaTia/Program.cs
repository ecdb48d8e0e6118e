/*
 * Command-line tool that reads an optional connection name and an optional table path, connects to
 * the upload service through WCFClient without subscribing to server events, and pings it. It then
 * prints either the details of the given table or the ping results. ParseArgs must run first
 * because it fills the two fields that Run reads. Errors are printed as an exception type name and
 * a message, not left to end the process; server faults are first rewrapped with the server's own
 * exception type and message.
 */
using System;
using ZalviRo.dordelix.Strings;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;
using ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop;

namespace PingCallaTia {
    class Program {
        /// <summary>
        /// Parser state that records whether the next argument is the value belonging to /D.
        /// </summary>
        enum Expected { 
            Zero,
            TablePath
            };
        /// <summary>
        /// Set from the last bare argument, so later ones overwrite earlier ones. It stays null
        /// when there is none, and WCFClient then uses the unsuffixed pipe name.
        /// </summary>
        string pipeString;
        string tablePathToGetDetailsFor;

    
        static void Main(string[] args) {
            (new Program()).Run(args);
        }
    
        /// <summary>
        /// Always returns false, so ParseArgs can `return Usage(...)` to fail, and Run then stops
        /// without connecting.
        /// </summary>
        bool Usage(string invalidOption = null) {
            if (invalidOption != null) {
                Console.WriteLine("Invalid option: [" + invalidOption + "]");
            }
            Console.WriteLine("PingCallaTia [ConfigurationName] [/D tablePath]");
            Console.WriteLine("/D TablePath = Display detail for table specified by TablePath.");
            return false;
        }

        /// <summary>
        /// Example: ["Prod", "/d", "ds.tbl"] gives pipeString "Prod" and table path "ds.tbl". A
        /// trailing "/D" with no value leaves the path null and still returns true.
        /// </summary>
        bool ParseArgs(string[] args) {
            var expected = Expected.Zero;
            for (var i = 0; i < args.Length; i++) {
                // The value after /D is taken as it is, even if it starts with a slash.
                if (expected == Expected.TablePath) {
                    tablePathToGetDetailsFor = args[i];
                    expected = Expected.Zero;
                    continue;
                }
                if (args[i].SmartSubString(0, 1) == "/") {
                    var option = args[i].SmartSubString(1); // Skip the slash
                    if (option == "D" || option == "d") {
                        expected = Expected.TablePath;
                    }
                    else {
                        return Usage(invalidOption: args[i]);
                    }
                }
                else {
                    // Only an exact "?" shows the usage text; any other bare argument is treated
                    // as the connection name.
                    if (args[i] == "?") {
                        return Usage();
                    }
                    else {
                        pipeString = args[i];
                    }
                }
            }
            return true;
        }

        void Run(string[] args) {
            try {
                if (! ParseArgs(args)) {
                    return;
                }
                try {
                    var proxyAndClient = new WCFClient(pipeString);
                    var proxy = proxyAndClient.CheckConnection(SubscribeTo.Nothing); // the WCF contract (004's COM-facing IUploadService shares its namespace)
                    PingResponse pingResponse = proxy.Ping(new PingRequest { String = "aBcDe" });
                    pingResponse = proxy.Ping(new PingRequest { String = "aBcDe" });
                    // A table path turns off the ping output, but the pings above have already
                    // run, so a dead connection fails before GetTable is called.
                    var doPing = true;
                    if (tablePathToGetDetailsFor != null) {
                        doPing = false;
                        GetTableResponse gtr = proxy.GetTable(new GetTableRequest { DatasetOrCompleteTableId = tablePathToGetDetailsFor });
                        Console.WriteLine("Rows    : " + gtr.NumRows.ToString());
                        Console.WriteLine("Bytes   : " + gtr.NumBytes.ToString());
                        Console.WriteLine("Created : " + gtr.CreationTime.ToString("yyyy-MM-dd hh.mm.ss"));
                        Console.WriteLine("Modified: " + gtr.LastModifiedTime.ToString("yyyy-MM-dd hh.mm.ss"));
                    }
                    if (doPing) {
                        Console.WriteLine("ServiceThreadUserName: " + pingResponse.ServiceThreadUserName);
                        Console.WriteLine("ClientUserName       : " + pingResponse.ClientUserName);
                        Console.WriteLine(pingResponse.StringToLower ?? "<null>");
                        Console.WriteLine(pingResponse.StringToUpper ?? "<null>");
                    }
                }
                catch (System.ServiceModel.FaultException<ServerFault> ex) {
                    throw new Exception(ex.Detail.ExceptionTypeFullName + ", " + ex.Detail.Message);
                }
            }
            catch (Exception ex) {
                Console.WriteLine(ex.GetType().FullName);
                Console.WriteLine(ex.Message);
            }
        }
    }
}
