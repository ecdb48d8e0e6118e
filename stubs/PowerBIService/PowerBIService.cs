// Stand-in for the Power BI REST service (v1.0/myorg), which can't be had here: an HttpListener on
// 127.0.0.1 answering the calls PowerBIRestClient makes (groups, datasets, tables, table schema,
// rows push/delete, refreshes, reports, imports), in the root and in groups. It keeps what it is
// sent: datasets with their tables and pushed rows (GET .../rows hands them back), uploaded files,
// and the reports and datasets that imports make. Sign-in is the AzureADSignIn stand-in (token and
// devicecode paths), answered on
// the same port: point PowerBIRestClient.ApiUrl at ApiUrl and PowerBIRestClient.AuthorityUrl (or the
// appSettings PowerBIApiUrl / PowerBIAuthorityUrl) at AuthorityUrl.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using Stubs.AzureADSignIn;

namespace Stubs.PowerBIService
{
    public class PowerBIService : LocalHttpServer
    {
        private readonly object _lock = new object();
        private readonly JArray _groups = new JArray();
        // Per group id ("" for the root): "datasets" (each with "tables", each with "columns" and
        // "rows") and "reports".
        private readonly Dictionary<string, JObject> _spaces = new Dictionary<string, JObject>();

        public SignInService SignIn { get; } = new SignInService();
        public string ApiUrl => "http://127.0.0.1:" + Port + "/v1.0/myorg/";
        public string AuthorityUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>The files received by imports, by import id.</summary>
        public Dictionary<string, byte[]> Uploads { get; } = new Dictionary<string, byte[]>();
        public int RefreshCount { get; private set; }
        /// <summary>Each REST call answered: verb, path and status, with the rows a push carries.</summary>
        public event Action<string> Log;

        /// <summary>Starts listening on the port given, or on a free one for 0.</summary>
        public PowerBIService(int port = 0) : base(port)
        {
            _spaces[string.Empty] = NewSpace();
            Start();
        }

        public string AddGroup(string name)
        {
            var id = Guid.NewGuid().ToString();
            lock (_lock)
            {
                _groups.Add(new JObject { ["id"] = id, ["name"] = name, ["isReadOnly"] = false });
                _spaces[id] = NewSpace();
            }
            return id;
        }

        /// <summary>The rows pushed to a table and still kept.</summary>
        public JObject[] Rows(string datasetId, string tableName, string groupId = null)
        {
            lock (_lock)
                return FindTable(datasetId, tableName, groupId)?["rows"].Cast<JObject>().ToArray();
        }

        private static JObject NewSpace()
        {
            return new JObject { ["datasets"] = new JArray(), ["reports"] = new JArray() };
        }

        private JObject FindTable(string datasetId, string tableName, string groupId)
        {
            JObject space;
            if (!_spaces.TryGetValue(groupId ?? string.Empty, out space))
                return null;
            var dataset = space["datasets"].FirstOrDefault(d => (string)d["id"] == datasetId);
            return (JObject)dataset?["tables"].FirstOrDefault(t => (string)t["name"] == tableName);
        }

        protected override void Handle(HttpListenerContext context)
        {
            try
            {
                Answer(context);
            }
            catch (Exception ex)
            {
                Write(context.Response, 500, Error("InternalError", ex.Message));
            }
        }

        private static string Error(string code, string message)
        {
            return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } }.ToString();
        }

        private static void Write(HttpListenerResponse response, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json ?? string.Empty);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var path = request.Url.AbsolutePath;
            string json;

            if (request.HttpMethod == "POST" && path.EndsWith("/oauth2/v2.0/token"))
            {
                var status = SignIn.Token(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)), out json);
                Write(context.Response, status, json);
                return;
            }

            if (request.HttpMethod == "POST" && path.EndsWith("/oauth2/v2.0/devicecode"))
            {
                var status = SignIn.DeviceCode(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)), out json);
                Write(context.Response, status, json);
                return;
            }

            var bearer = request.Headers["Authorization"];
            var user = SignIn.UserOf(bearer != null && bearer.StartsWith("Bearer ") ? bearer.Substring(7) : null);
            if (user == null)
            {
                Write(context.Response, 401, Error("TokenNotValid", "No valid access token was sent."));
                return;
            }

            const string root = "/v1.0/myorg";
            if (!path.StartsWith(root))
            {
                Write(context.Response, 404, Error("ItemNotFound", path));
                return;
            }
            var s = path.Substring(root.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();

            lock (_lock)
            {
                int status = Route(request.HttpMethod, s, request.QueryString, body, user, context.Response, out json);
                Log?.Invoke(request.HttpMethod + " " + path + ": " + status + (request.HttpMethod == "POST" && path.EndsWith("/rows") && status == 200
                    ? " " + JObject.Parse(Encoding.UTF8.GetString(body))["rows"].ToString(Newtonsoft.Json.Formatting.None) : string.Empty));
                Write(context.Response, status, json);
            }
        }

        private int Route(string method, string[] s, NameValueCollection query, byte[] body, string user,
            HttpListenerResponse response, out string json)
        {
            json = null;
            if (s.Length == 0)
            {
                json = new JObject { ["user"] = user }.ToString();
                return 200;
            }
            if (s[0] == "groups" && s.Length == 1 && method == "GET")
                return List(_groups, out json);

            var groupId = string.Empty;
            if (s[0] == "groups")
            {
                groupId = s[1];
                s = s.Skip(2).ToArray();
            }
            JObject space;
            if (!_spaces.TryGetValue(groupId, out space) || s.Length == 0)
            {
                json = Error("ItemNotFound", "Group " + groupId + " was not found.");
                return 404;
            }
            var datasets = (JArray)space["datasets"];
            var reports = (JArray)space["reports"];

            switch (s[0])
            {
                case "reports" when s.Length == 1 && method == "GET":
                    return List(reports, out json);

                case "imports" when s.Length == 1 && method == "POST":
                    {
                        var name = query["datasetDisplayName"];
                        var old = reports.FirstOrDefault(r => (string)r["name"] == name);
                        if (old != null)
                        {
                            if (query["nameConflict"] == "Abort")
                            {
                                json = Error("DuplicatePackageNotFoundError", name + " already exists.");
                                return 409;
                            }
                            datasets.Where(d => (string)d["id"] == (string)old["datasetId"]).ToList().ForEach(d => d.Remove());
                            old.Remove();
                        }
                        var importId = Guid.NewGuid().ToString();
                        var datasetId = Guid.NewGuid().ToString();
                        var reportId = Guid.NewGuid().ToString();
                        Uploads[importId] = body;
                        datasets.Add(new JObject { ["id"] = datasetId, ["name"] = name, ["tables"] = new JArray() });
                        reports.Add(new JObject
                        {
                            ["id"] = reportId,
                            ["name"] = name,
                            ["datasetId"] = datasetId,
                            ["webUrl"] = AuthorityUrl + "reports/" + reportId,
                            ["embedUrl"] = AuthorityUrl + "reportEmbed?reportId=" + reportId,
                        });
                        json = new JObject { ["id"] = importId }.ToString();
                        return 202;
                    }

                case "datasets" when s.Length == 1 && method == "GET":
                    return List(datasets, out json);

                case "datasets" when s.Length == 1 && method == "POST":
                    {
                        var dataset = JObject.Parse(Encoding.UTF8.GetString(body));
                        dataset["id"] = Guid.NewGuid().ToString();
                        foreach (JObject table in dataset["tables"] ?? new JArray())
                            table["rows"] = new JArray();
                        datasets.Add(dataset);
                        json = new JObject { ["id"] = dataset["id"], ["name"] = dataset["name"] }.ToString();
                        return 201;
                    }

                case "datasets":
                    {
                        var dataset = datasets.FirstOrDefault(d => (string)d["id"] == s[1]);
                        if (dataset == null)
                            break;
                        if (s.Length == 3 && s[2] == "refreshes" && method == "POST")
                        {
                            RefreshCount++;
                            response.Headers["RequestId"] = Guid.NewGuid().ToString();
                            return 202;
                        }
                        if (s.Length < 3 || s[2] != "tables")
                            break;
                        var tables = (JArray)dataset["tables"];
                        if (s.Length == 3 && method == "GET")
                            return List(tables, out json);
                        var table = (JObject)tables.FirstOrDefault(t => (string)t["name"] == s[3]);
                        if (s.Length == 4 && method == "PUT")
                        {
                            var schema = JObject.Parse(Encoding.UTF8.GetString(body));
                            if (table == null)
                                tables.Add(table = new JObject { ["name"] = s[3], ["rows"] = new JArray() });
                            table["columns"] = schema["columns"];
                            return 200;
                        }
                        if (table == null || s.Length != 5 || s[4] != "rows")
                            break;
                        var rows = (JArray)table["rows"];
                        switch (method)
                        {
                            case "POST":
                                foreach (var row in JObject.Parse(Encoding.UTF8.GetString(body))["rows"])
                                    rows.Add(row);
                                return 200;
                            case "DELETE":
                                rows.Clear();
                                return 200;
                            case "GET":
                                json = new JObject { ["value"] = rows }.ToString();
                                return 200;
                        }
                        break;
                    }
            }
            json = Error("ItemNotFound", "No " + string.Join("/", s) + " here.");
            return 404;
        }

        /// <summary>{"value":[...]} without the kept tables and rows.</summary>
        private static int List(JArray items, out string json)
        {
            var value = new JArray(items.Select(i =>
            {
                var copy = (JObject)i.DeepClone();
                copy.Remove("tables");
                copy.Remove("rows");
                return copy;
            }));
            json = new JObject { ["value"] = value }.ToString();
            return 200;
        }
    }
}
