/*
 * Maps an incoming request URL to the query handler for one project item, and builds the namespace
 * and menu strings for it. FindHandler takes the URL as rebuilt through the reverse-proxy helper.
 * It drops as many leading segments as the application path has, then passes the path through
 * CheckPath, which rejects ".." segments. It then splits the path and reads the menu, query code,
 * project path, item type and item name from the positions of the segments. It returns null for
 * paths that are not OData paths and throws for OData paths it cannot parse.
 */
using System;
using System.Linq;
using ZalviRo.Web.Protocol.Http;
using System.Web;
using ZalviRo.Core;

using ZalviRo.RENRINO.Client.Configuration;
using BelmeZa.ODataRequestHandler;
using ZalviRo.MS.OData.ServerConfiguration;
using System.IO;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Model;
using ZalviRo.MS.OData.Provider;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.RENRINO.Core.Configuration;
using ZalviRo.RENRINO.DataMapping.Server.Configuration;
using ZalviRo.Secure.ProdData;
using ZalviRo.RENRINO.Vem.Client;
using PROJECTLib;
using ZalviRo.Configuration;

namespace BelmeZa.Paths
{
	/// <summary>
	/// Helps with Path handling.
	/// </summary>
	public static class PathHlp
	{
		static ReverseProxyHelper _reverseProxyHelper = new ReverseProxyHelper();

		/// <summary>
		/// When true, path namespaces and menu paths will be compatible with LinqPad v4.
		/// </summary>
		internal static bool LinqpadV4Compatible { get; set; }
		public static string BuildNameSpace(string[] components, int offset, int length)
		{
			// With LinqpadV4Compatible set, ["a b","c"] gives "a_b_c"; without it, the result is
			// "a b.c".
			string s = string.Join(".", components, offset, length);
			if (LinqpadV4Compatible)
			{
				s = s.Replace(' ', '_').Replace('.', '_');
			}
			return s;
		}
		public static string BuildMenuPath(string[] components, int offset, int length)
		{
			// For example, ["M","Proj.wfv","1"] gives "/M/Proj.wfv/Queries".
			string s = '/' + string.Join("/", components, offset, length);
			s = s.Replace(".wfv/1", ".wfv/Queries");
			return s;
		}

		private static Uri GetUriToUse(HttpRequest request)
		{
			return _reverseProxyHelper.RebuildOriginalUri(request, request.Url);
		}
		public static IHandler FindHandler(HttpContext context, UserAndGroups userAndGroups)
		{
			HttpRequest request = context.Request;

			var requestUrlToUse = GetUriToUse(request);
			// For example, ApplicationPath "/vdir/app" gives 2 segments to skip, so handler
			// parsing starts at the segment after the application root.
			string[] pathComponents = request.ApplicationPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			return FindHandler(context, requestUrlToUse, userAndGroups, pathComponents.Length);
		}
		public static IHandler FindHandler(HttpContext context, Uri url, UserAndGroups userAndGroups, int numberOfpathComponentsToSkip = 0)
		{
			// Kept before any .svc rewrite, so the handler also receives the URL exactly as the
			// client sent it.
			var clientUrl = new Uri(url.ToString());		// Url that the client uses.

			string path = CheckPath(clientUrl, context, userAndGroups);

			if (path.Contains(".svc"))
			{
				path = path.Replace(".svc", ".wfv/1");
				url = new Uri(url.Scheme + "://" + url.Authority + path + url.Query);
			}

			string[] pathComponentsEncoded = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string[] pathComponentsSkipped; 
			if (numberOfpathComponentsToSkip > 0)
			{
				// The skipped prefix is kept in encoded form, so the handler path can be rebuilt
				// below with the application root still in front.
				pathComponentsSkipped = pathComponentsEncoded.Select(data => data).Take(numberOfpathComponentsToSkip).ToArray();
				pathComponentsEncoded = pathComponentsEncoded.Select(data => data).Skip(numberOfpathComponentsToSkip).ToArray();
			}
			else
			{
				pathComponentsSkipped = new string[] { };
			}

			path = Uri.UnescapeDataString(path);

			string[] pathComponents = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (numberOfpathComponentsToSkip > 0)
			{
				pathComponents = pathComponents.Select(data => data).Skip(numberOfpathComponentsToSkip).ToArray();
			}
			if (pathComponents.Length <= 0)
			{
				// Main OData Menu
				return null;
			}
			// Paths outside /odata are not handled here, and the caller gets null rather than an
			// exception.
			if (String.Compare(pathComponents[0], "odata", StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				return null;
			}

			if ((path.Contains(".wfv") == true) || (path.Contains(".svc") == true))
			{
				// /odata/[Menu*]/[SharedFolder*]/[ProjectFile ].wfv/[1|2|3|...]/[Queries|Endpoints|Views]
				if (pathComponents.Length >= 5)
				{
					string menu = pathComponents[1];
					// Throws FormatException if the third segment is not an integer.
					int queryCode = Int32.Parse(pathComponents[2]);

					int i = 0;
					// Scans from the first segment after the query code for the first one
					// containing .wfv. Here i counts the folder segments passed over, so that the
					// item-name check still works with nested shared folders.
					for (int index = 3 ; index < pathComponents.Length ; index++)
					{
						if ((pathComponents[index].Contains(".wfv") == true) || (pathComponents[index].Contains(".svc") == true))
						{
							string projectRelativePath = String.Join("\\", pathComponents, 3, index - 2);

							if (pathComponents[index].Contains(".svc"))
							{
								throw new Exception(".svc is not supported at this point.");
							}
							// For /odata/M/5/S/P.wfv/1/Item(1), index is 4, so nameSpace is
							// "M.5.S.P.wfv.1", projectRelativePath is "S\P.wfv", itemType is 1,
							// and itemName is "Item".
							string nameSpace = BuildNameSpace(pathComponents, 1, index + 1);
							string menuName = BuildMenuPath(pathComponents, 1, System.Math.Min(index + 2, pathComponents.Length - 1));
							d7projectItemType itemType = (d7projectItemType)Int32.Parse(pathComponents[index + 1]);
							string itemName;
							// The item name is at index+2 (5+i), so it exists only when there are
							// at least 6+i segments; otherwise the handler covers the whole item
							// type.
							if (pathComponents.Length < (6 + i))
							{
								itemName = null;
							}
							else
							{
								itemName = pathComponents[index + 2];
								// Remove (....)
								int pos = itemName.IndexOf("(");
								// A '(' at position 0 is not stripped; the dot split runs only
								// when a key in parentheses was removed.
								if (pos > 0)
								{
									itemName = itemName.Substring(0, pos);
									// Data.CompanyCatalog will work in v4 and v3
									// Views.DataOut.CompanyCatalog will not work in v3 (Now LinqPad uses .'s as namesapce seperator)
									string[] arr = itemName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
									itemName = arr[arr.Length - 1];
								}
							}
							// The encoded segments up to and including the item type are rejoined
							// after the skipped prefix, dropping the item name and its key.
							path = String.Join("/", pathComponentsSkipped) + "/" + String.Join("/", pathComponentsEncoded, 0, index + 2);
							var handler = new SharedFolderRENRINOProjectQueryHandler(
								context, clientUrl, url, nameSpace, path, menuName, menu, queryCode, userAndGroups)
							{
								ProjectRelativePath = projectRelativePath,
								ItemName = itemName,
								ItemType = itemType
							};
							return handler;
						}
						i++;
					}
					throw new NotSupportedException();
				}
			}

			throw new NotSupportedException();
		}

		private static string CheckPath(Uri url, HttpContext context, UserAndGroups userAndGroups)
		{
			// Security
			string urlEncodedPath = url.AbsolutePath;

			// The path is examined the way it is used later on: unescaped, with '\' treated as a separator.
			string normalizedPath = Uri.UnescapeDataString(urlEncodedPath).Replace("\\", "/");

			// Do not allow users to escape the root (vdir) path. Any url containing a .. segment is disallowed.
			bool good = false;
			// Any segment equal to ".." after trimming causes rejection. For example,
			// "/odata/%2E%2E/x" decodes to "/odata/../x", and "a\..\b" has the backslashes turned
			// into separators first.
			if (normalizedPath.Split('/').Any(segment => segment.Trim() == "..") == false)
			{
				good = true;
			}

			if (good == false)
			{
				throw new UnauthorizedAccessException("Path rejected.");
			}

			// The still-encoded path is returned, because FindHandler splits it in encoded form as
			// well as unescaped.
			return urlEncodedPath;
		}

	}
}
