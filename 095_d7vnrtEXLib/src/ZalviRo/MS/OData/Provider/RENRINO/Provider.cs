/*
 * Resolves OData request URIs shaped like
 * odata/menu/menuItemId/folders/project.wfv/itemType/entity against entity type info held by the
 * context, and builds such URIs from their parts. GetNameSpaceAndEntityName splits the path into a
 * dotted namespace, an entity name, and the escaped path cut just after the item-type segment.
 * GetModel first serializes a placeholder schema for that entity. It then looks up the namespace's
 * entity types through the context and builds a model from all of them when the requested entity
 * is among them.
 */
using System;
using System.Collections.Generic;
using ZalviRo.MS.OData.Metadata;
using Microsoft.Data.Edm;
using System.Linq;
using ZalviRo.MS.OData.Providers.Memory;
using ZalviRo.MS.OData.Data;
using System.Data.OleDb;
using ZalviRo.Core.Strings;
using d7vnrtEXLib;

namespace ZalviRo.MS.OData.Provider.RENRINO
{
    public class Provider : ProviderImplHelper, ZalviRo.MS.OData.Provider.IProvider
    {
        public Provider(ZalviRo.MS.OData.Provider.IContext context)
            : base(context)
        {
        }
        protected override Model GetModel(Uri uri)
        {
            var nameSpaceAndEntityName = GetNameSpaceAndEntityName(uri);
            // When the URI carries no entity segment, the placeholder entity type is named
            // "__dummy__".
            var entityTypeInfo = EntityTypeInfo.GenerateFake(EntityTypeInfo.EncodeName(nameSpaceAndEntityName.EntityName) ?? "__dummy__");
            Model.FromEntityTypeInfo(nameSpaceAndEntityName.NameSpace, entityTypeInfo)
                .SerializeSchema();
            UriBuilder uriBuilder = new UriBuilder(uri.Scheme, uri.Host, uri.Port, nameSpaceAndEntityName.PathForODataParser, uri.Query);
            var newUri = uriBuilder.Uri;

            IList<IEntityTypeInfo> entityTypesInfo = null;
            try
            {
                entityTypesInfo = _context.LookupEntityTypeInfo(nameSpaceAndEntityName.NameSpace);
                // A model is built from every entity type in the namespace, but only when the
                // requested entity is found among them.
                if (entityTypesInfo.ToArray().FindEntityTypeInfo(nameSpaceAndEntityName.EntityName) != null)
                {
                    Model.FromEntitiesTypeInfo(nameSpaceAndEntityName.NameSpace, entityTypesInfo);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        protected override Microsoft.Data.Edm.IEdmModel GetEdmModel(Uri uri)
        {
            var model = GetModel(uri);
            return model.EdmModel;
        }
        public INameSpaceAndEntityName ParseUri(Uri uri)
        {
            GetModel(uri);
            return null;

        }

        /// <summary>
        /// Joins length components starting at offset with '.'. For example,
        /// ["OData","M","5","App.wfv","1"] with offset 1 and length 4 gives "M.5.App.wfv.1".
        /// </summary>
        public static string BuildNameSpace(string[] components, int offset, int length)
        {
            string nameSpace = String.Join(".", components, offset, length);
            return nameSpace;
        }

        public static Uri BuildODataURI(
            string menuAlias,
            int menuItemId,
            string relativePath,
            string scheme = "http",
            string host = "localhost",
            int port = -1,
            string root = "CnDOData",
            tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery,
            bool svcLikeSyntax = true
            )
        {
            return BuildODataURI(false, menuAlias, menuItemId, relativePath, scheme, host, port, root, itemType, svcLikeSyntax);
        }

        /// <summary>
        /// Builds the same path shape as the project-based BuildODataURI. For a query with
        /// svcLikeSyntax, ".wfv/1" is replaced by ".svc" ignoring case, which matches only when the
        /// query type's number is 1; for example "/CnDOData/OData/M/5/Folder/App.wfv/1" becomes
        /// "/CnDOData/OData/M/5/Folder/App.svc". "$metadata" is appended after that replacement.
        /// The default port of -1 makes UriBuilder use the scheme's default port.
        /// </summary>
        public static Uri BuildODataURI(
                    bool metadata,
                    string menuAlias,
                    int menuItemId,
                    string relativePath,
                    string scheme = "http",
                    string host = "localhost",
                    int port = -1,
                    string root = "CnDOData",
                    tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery,
                    bool svcLikeSyntax = true
            )
        {

            var path = "/" + root + "/OData/" + menuAlias + "/" + menuItemId.ToString() + "/" + relativePath + "/" + ((int)itemType).ToString();
            if (svcLikeSyntax && itemType == tagZalviRoProjectItemType.ZalviRoPrjItemQuery)
            {
                path = path.Replace(".wfv/1", ".svc", StringComparison.InvariantCultureIgnoreCase);
            }
            if (metadata)
            {
                path += "/$metadata";
            }

            UriBuilder uriBuilder = new UriBuilder(scheme, host, port, path);

            return uriBuilder.Uri;
        }
        NameSpaceAndEntityName GetNameSpaceAndEntityName(Uri uri)
        {
            // The leading segments counted here are set aside; they come back only as the front of
            // PathForODataParser.
            int ignoreinitialsegments = GetNumberOfExtraSegments(uri);

            string path = uri.AbsolutePath;
            string[] rawSegments = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] initialsegments;
            if (ignoreinitialsegments > 0)
            {
                initialsegments = rawSegments.Select(data => data).Take(ignoreinitialsegments).ToArray();
                rawSegments = rawSegments.Select(data => data).Skip(ignoreinitialsegments).ToArray();
            }
            else
            {
                initialsegments = new string[] { };
            }
            // The raw segments keep their escapes, so the parser path stays escaped, while this
            // unescaped copy supplies the namespace and entity name.
            path = Uri.UnescapeDataString(path);
            string[] segments = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (ignoreinitialsegments > 0)
            {
                segments = segments.Select(data => data).Skip(ignoreinitialsegments).ToArray();
            }
            if (segments.Length == 0)
            {
                return null;
            }
            if (String.Compare(segments[0], "odata", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return null;
            }
            if (path.Contains(".wfv"))
            {
                if (segments.Length < 5)
                {
                    throw new Exception("Expecting odata/[Menu]/[SharedFolderMenuItem]/.../[ProjectFile].wfv/[1|2|3]/[QueryName]");
                }
                var menu = segments[1];
                int menuItemId = int.Parse(segments[2]);
                int failsafe = 0;
                // For example, if one leading segment is skipped,
                // "/CnDOData/OData/M/5/Folder/App.wfv/1/Orders(3)" gives namespace
                // "M.5.Folder.App.wfv.1", entity "Orders" and parser path
                // "CnDOData/OData/M/5/Folder/App.wfv/1".
                for (int i = 3; i < segments.Length; i++)
                {
                    if (segments[i].Contains(".wfv"))
                    {
                        var relativePath = String.Join(@"\", segments, 3, i - 2);
                        var nameSpace = BuildNameSpace(segments, 1, i + 1);
                        int itemType = int.Parse(segments[i + 1]);
                        string entityName;
                        // failsafe counts the segments passed before the .wfv one, so i equals 3 +
                        // failsafe. This test is therefore true exactly when segment i + 2, the
                        // entity segment, is missing.
                        if (segments.Length < 6 + failsafe)
                        {
                            entityName = null;
                        }
                        else
                        {
                            entityName = segments[i + 2];
                            var openParenIndex = entityName.IndexOf("(");
                            // Only a name with a key in parentheses is cut before the '(' and then
                            // reduced to its last dotted part. A dotted name without parentheses
                            // is kept whole.
                            if (openParenIndex > 0)
                            {
                                entityName = entityName.Substring(0, openParenIndex);
                                var cntrcts = entityName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                entityName = cntrcts[cntrcts.Length - 1];
                            }
                        }
                        var pathForODataParser = String.Join("/", initialsegments) + "/" + String.Join("/", rawSegments, 0, i + 2);

                        return new NameSpaceAndEntityName
                        {
                            NameSpace = nameSpace,
                            EntityName = entityName,
                            PathForODataParser = pathForODataParser,
                        };
                    }
                    failsafe++;
                }
            }
            else
            {
                if (segments.Length < 3)
                {
                    throw new Exception("Expecting odata/[Menu]/[QueryMenuItem]");
                }
                throw new NotImplementedException();
            }
            throw new NotImplementedException();
        }
    }
}
