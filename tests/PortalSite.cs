using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Web;
using System.Web.SessionState;
using DVBLL;
using DVWEB;

namespace Backend.Tests
{
    /// <summary>
    /// Runs a request of the site in an application domain that holds the site's paths (as a web server hosts the
    /// site: the site's classes read their settings through them; Mono switches a domain's configuration system to
    /// the web's once a request runs, which must not reach the other test classes), with a session where the user
    /// is signed in (what DWState.DVUser reads) and the user as the request's principal.
    /// </summary>
    internal static class PortalSite
    {
        /// <summary>Begins what the site wrote when the request failed, followed by the exception.</summary>
        public const string Failed = "FAILED IN THE SITE: ";

        /// <summary>
        /// Runs <paramref name="run"/> in the request of page?query (a POST of <paramref name="body"/> when one is
        /// given); returns what the site wrote, after the value of the response header named, if one is.
        /// A lambda that captures locals cannot cross to the site's domain: <see cref="Calling"/> passes values.
        /// </summary>
        public static string Request(string page, string query, DVUser user, Action<HttpContext> run, string contentType = null, byte[] body = null, string header = null)
        {
            AppDomain site = AppDomain.CreateDomain("site", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                site.SetData(".appVPath", "/");
                site.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                var host = (Host)site.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
                return host.Run(page, query, contentType, body, user, run, header);
            }
            finally
            {
                AppDomain.Unload(site);
            }
        }

        /// <summary>A run that calls the static method of the type named, the request's context its first argument.</summary>
        public static Action<HttpContext> Calling(Type type, string method, params object[] args)
        {
            return new StaticCall { Type = type, Method = method, Args = args }.Run;
        }

        [Serializable]
        class StaticCall
        {
            public Type Type;
            public string Method;
            public object[] Args;

            public void Run(HttpContext context)
            {
                try
                {
                    Type.GetMethod(Method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { context }.Concat(Args).ToArray());
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// The page of that class in the request, with the controls its markup declares (each control field of the
        /// page and of its user controls) inside the form of the master page, beside the master's ScriptManager1:
        /// what the page's own events find once the master's licence check (the master's Load, not run) has passed.
        /// </summary>
        public static T Page<T>(HttpContext context) where T : System.Web.UI.Page, new()
        {
            var page = new T();
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
            var master = new DVWEB_MasterPageView();
            var form = new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" };
            master.Controls.Add(form);
            form.Controls.Add(new System.Web.UI.ScriptManager { ID = "ScriptManager1" });
            page.Controls.Add(master);
            typeof(System.Web.UI.Page).GetField("masterPageFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, "~/MasterPageView.master");
            typeof(System.Web.UI.Page).GetField("masterPage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, master);
            typeof(System.Web.UI.Page).GetMethod("RegisterForm", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { form });
            AddMarkupControls(page, form);
            return page;
        }

        static void AddMarkupControls(System.Web.UI.Control owner, System.Web.UI.Control parent)
        {
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (typeof(System.Web.UI.Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    var control = (System.Web.UI.Control)Activator.CreateInstance(field.FieldType);
                    control.ID = field.Name;
                    field.SetValue(owner, control);
                    parent.Controls.Add(control);
                    if (control is System.Web.UI.UserControl)
                        AddMarkupControls(control, control);
                }
        }

        /// <summary>The control of the page (or user control) that its markup declares under that name.</summary>
        public static TControl Control<TControl>(object owner, string name)
        {
            return (TControl)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Calls the page's (or control's) method of that name with the arguments; a redirect's end of the request is taken as the page's end.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                    .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
                return null;
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>A request with its body and content type, which writes the files the site transmits into its output, as a web server sends them.</summary>
        internal class SiteRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            readonly string contentType;
            readonly byte[] body;
            readonly TextWriter output;
            readonly string pathInfo;

            public SiteRequest(string page, string query, string contentType, byte[] body, TextWriter output) : base(page, query, output)
            {
                this.contentType = contentType;
                this.body = body;
                this.output = output;
                // what follows a handler's name in its URL (Mono's worker request takes it from the page's first '/')
                int handler = page.IndexOf(".ashx/");
                pathInfo = handler < 0 ? null : page.Substring(handler + ".ashx".Length);
            }

            public override string GetPathInfo() { return pathInfo ?? base.GetPathInfo(); }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType) return contentType;
                if (index == HeaderContentLength) return body == null ? null : body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                byte[] data = File.ReadAllBytes(filename);
                output.Write(System.Text.Encoding.UTF8.GetString(data, (int)offset, (int)(length < 0 ? data.Length - offset : length)));
            }
        }

        public class Host : MarshalByRefObject
        {
            public string Run(string page, string query, string contentType, byte[] body, DVUser user, Action<HttpContext> run, string header)
            {
                var output = new StringWriter();
                var context = new HttpContext(new SiteRequest(page, query, contentType, body, output));
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                if (user != null)
                {
                    context.Session[DWState._DVUser] = user;
                    context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(user.User), new string[0]);
                }
                // the key of the cookies the site encrypts (Global's Application_Start)
                using (var aes = System.Security.Cryptography.Aes.Create())
                {
                    context.Application["RMKey"] = aes.Key;
                    context.Application["RMIV"] = aes.IV;
                }
                HttpContext.Current = context;
                try
                {
                    run(context);
                    context.Response.Flush();
                    return header == null ? output.ToString() : context.Response.Headers[header] + "\n" + output;
                }
                catch (Exception ex)
                {
                    return output + Failed + ex;
                }
                finally
                {
                    HttpContext.Current = null;
                }
            }
        }
    }
}
