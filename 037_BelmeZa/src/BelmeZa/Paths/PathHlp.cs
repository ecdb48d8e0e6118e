/*
 * Maps an incoming request URL to the OData handler that serves it. FindHandler rejects paths
 * containing "/../" and rewrites a .svc path into its .wfv form. It then drops leading components
 * that belong to the application path and expects
 * odata/[Menu]/[MenuItemId]/[folders...]/[Project].wfv/[ItemType]/[ItemName]. From these
 * components it derives the namespace, menu path, project relative path, item type, item name and
 * URI parser path, and builds a SharedFolderRENRINOProjectQueryHandler. An empty path or one not
 * under odata gives null; other unmatched paths throw.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Web;

using ZalviRo.Secure.ProdData;
using ZalviRo.Web.Protocol.Http;
using BelmeZa.ODataRequestHandler;

namespace BelmeZa.Paths
{
    public static class PathHlp
    {
        /// <summary>
        /// Static, so it is shared by every request in the process and changes how every namespace
        /// is built.
        /// </summary>
        internal static bool LinqpadV4Compatible { get; set; }

        //
        // Converts path + namespace information into a OData namespace.
        // When accessing the Linqpad server V4, spaces and "." are translated into "_".
        //
        public static string BuildNameSpace(string[] components, int offset, int length)
        {
            // Components ["Menu","12","Folder","Proj.wfv","1"] give "Menu.12.Folder.Proj.wfv.1",
            // or "Menu_12_Folder_Proj_wfv_1" when LinqpadV4Compatible is set.
            var s = string.Join(".", components, offset, length);
            if (LinqpadV4Compatible)
            {
                s = s.Replace(' ', '_').Replace('.', '_');
            }
            return s;
        }

        public static string BuildMenuPath(string[] components, int offset, int length)
        {
            // Components ["Menu","12","Proj.wfv","1","Q"] give "/Menu/12/Proj.wfv/Queries/Q";
            // every ".wfv/1" in the joined string is replaced.
            return ("/" + string.Join("/", components, offset, length)).Replace(".wfv/1", ".wfv/Queries");

        }

        private static Uri GetUriToUse(HttpRequest request)
        {
            return _reverseProxyHelper.RebuildOriginalUri(request, request.Url);
        }

        private static ReverseProxyHelper _reverseProxyHelper = new ReverseProxyHelper();

        public static IHandler FindHandler(HttpContext context, UserAndGroups userAndGroups)
        {
            var request = context.Request;
            Uri uriToUse = GetUriToUse(request);
            // The number of application path segments is how many leading URL components are
            // skipped before the odata segment; "/app" gives 1.
            var appPath = request.ApplicationPath.Split(new [] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return FindHandler(context, uriToUse, userAndGroups, appPath.Length);
        }

        public static IHandler FindHandler(HttpContext context, Uri url, UserAndGroups userAndGroups, int numberOfpathComponentsToSkip = 0)
        {
            // A separate Uri built from the incoming string stays as received, while url may be
            // rewritten below for .svc paths.
            var originalUrl = new Uri(url.ToString());

            string path = CheckPath(originalUrl, context, userAndGroups);
            
            if (path.Contains(".svc"))
            {
                // For example, "/odata/M/12/P.svc/Q" becomes "/odata/M/12/P.wfv/1/Q", and url is
                // rebuilt with the same query.
                path = path.Replace(".svc", ".wfv/1");
                url = new Uri(url.Scheme + "://" + url.Authority + path + url.Query);
            }

            string[] components = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] servicePathComponents;
            // Check if there is a path before the odata part. This is used
            // when the service is used behind a reverse proxy.
            if (numberOfpathComponentsToSkip > 0)
            {
                // The skipped components are kept so they can be put back in front of the URI
                // parser path.
                servicePathComponents = components.Select(data => data).Take(numberOfpathComponentsToSkip).ToArray();
                components = components.Select(data => data).Skip(numberOfpathComponentsToSkip).ToArray();
            }
            else
            {
                servicePathComponents = new string[0];
            }

            // WCF Data Service - Javascript expects full path not the escapped path.
            path = Uri.UnescapeDataString(path);
            // components keeps the escaped segments used to build URLs, and pathComponents the
            // unescaped ones used for names. Both drop the same leading count, so their indexes
            // line up.
            var pathComponents = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (numberOfpathComponentsToSkip > 0)
            {
                pathComponents = pathComponents.Select(data => data).Skip(numberOfpathComponentsToSkip).ToArray();
            }

            if (pathComponents.Length == 0)
            {
                return null; //force IIS to show a directory listing
            }

            // The first remaining component must be odata, compared case-insensitively; any other
            // first component returns null.
            if (string.Compare(pathComponents[0], "odata", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return null;
            }

            if (path.Contains(".wfv") || path.Contains(".svc"))
            {
                if (pathComponents.Length >= 5)
                {
                    if (pathComponents.Length < 5)
                    {
                        throw new Exception("Expecting odata/[Menu]/[SharedFolderMenuItem]/.../[ProjectFile].wfv/[1|2|3]/[QueryName]");
                    }

                    var menuDescription = pathComponents[1];

                    int menuItemId = int.Parse(pathComponents[2]);
                    int extraLevelsForFolder = 0;

                    string nameSpace;
                    string pathForODataUriParser;

                    // The scan starts after the menu and the menu item id. Each component before
                    // the first one containing .wfv or .svc counts as one folder level in
                    // extraLevelsForFolder.
                    for (int i = 3; i < pathComponents.Length; i++)
                    {
                        if (pathComponents[i].Contains(".wfv") || pathComponents[i].Contains(".svc"))
                        {
                            // The folders and the project file are joined with backslashes, e.g.
                            // "Folder\Proj.wfv" for ["Folder","Proj.wfv"] at indexes 3 and 4,
                            // where i - 2 = 2 items are taken.
                            var projectRelativePath = string.Join("\\", pathComponents, 3, i - 2);

                            if (pathComponents[i].Contains(".svc"))
                            {
                                throw new Exception(".svc is not supported at this point.");
                            }

                            nameSpace = BuildNameSpace(pathComponents, 1, i + 1);
                            // The count runs from the menu up to the item name when one is
                            // present. With seven components and i = 4, Min(6, 6) = 6 components
                            // are used; without an item name, Min(6, 5) stops at the item type.
                            var menuPath = BuildMenuPath(pathComponents, 1, Math.Min(i + 2, pathComponents.Count() - 1));

                            // The component right after the project file is parsed as the numeric
                            // item type, e.g. 1, and int.Parse throws if it is not a number.
                            var itemType = (PROJECTLib.d7projectItemType)int.Parse(pathComponents[i + 1]);
                            string itemName;
                            // With no folders, an item name is present from six components on, as
                            // in odata/M/12/P.wfv/1/Q. Each folder level raises that threshold by
                            // one.
                            if (pathComponents.Length < (6 + extraLevelsForFolder))
                            {
                                itemName = null;
                            }
                            else
                            {
                                itemName = pathComponents[i + 2];

                                // like queries, but procedures with parameters! procedure name is followed by parenthesis and params
                                int k = itemName.IndexOf("(");
                                // For "dbo.MyProc(1,2)" the parameters are cut off and only the
                                // last dotted part, "MyProc", is kept. Names without a
                                // parenthesis, or starting with one, stay unchanged.
                                if(k>0)
                                {
                                    itemName = itemName.Substring(0, k);
                                    var itemNameParts = itemName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                    itemName = itemNameParts[itemNameParts.Length - 1];
                                }

                            }

                            // The escaped components up to and including the item type are joined,
                            // prefixed by the skipped service components. This gives
                            // "/odata/M/12/P.wfv/1" when nothing is skipped, or
                            // "app/odata/M/12/P.wfv/1" when "app" is skipped.
                            pathForODataUriParser = string.Join("/", servicePathComponents) + "/" + string.Join("/", components, 0, i + 2);

                            var handler = new SharedFolderRENRINOProjectQueryHandler(context, originalUrl, url, nameSpace, pathForODataUriParser, menuPath, menuDescription, menuItemId, userAndGroups)
                            {
                                ProjectRelativePath = projectRelativePath,
                                ItemName = itemName,
                                ItemType = itemType,
                            };
                            return handler;
                        }
                        extraLevelsForFolder++;
                    }
                }
            }


            // Reached when an odata path has fewer than five components, lacks a .wfv or .svc
            // marker, or has no component from index 3 on naming the project file.
            throw new NotSupportedException("Unsupported OData path.");
        }

        /// <summary>
        /// Validate the path
        /// </summary>
        /// <param name="url"></param>
        /// <param name="context"></param>
        /// <param name="userAndGroups"></param>
        /// <returns></returns>
        private static string CheckPath(Uri url, HttpContext context, UserAndGroups userAndGroups)
        {
            string path = url.AbsolutePath;
            // The check works on the unescaped path with backslashes turned into slashes, so forms
            // such as "%2F..%2F" or "\..\" are rejected too. The still-escaped path is what gets
            // returned.
            string tmppath = Uri.UnescapeDataString(path).Replace("\\", "/");
            bool pathValid = false;

            if (!tmppath.Contains("/../"))
            {
                pathValid = true;
            }

            if (!pathValid)
            {
                throw new UnauthorizedAccessException("Path rejected.");
            }

            return path;
        }
    }
}
