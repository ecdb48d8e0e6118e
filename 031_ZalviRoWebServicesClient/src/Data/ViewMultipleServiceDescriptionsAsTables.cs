using System;
using System.Collections.Generic;
using System.Data;

using ZalviRo.Data;
using ZalviRo.Data.Objects;

namespace ZalviRo.Web.Services.Client.Data
{
    public class ViewMultipleServiceDescriptionsAsTables : ViewOneServiceDescriptionAsTables
    {
        private List<ViewOneServiceDescriptionAsTables> oneServiceDescriptionAsTablesViews;
        private Dictionary<string, ViewOneServiceDescriptionAsTables> mapMethods;

        private void updateMapMethods()
        {
            this.mapMethods = new Dictionary<string, ViewOneServiceDescriptionAsTables>();
            foreach (ViewOneServiceDescriptionAsTables oneServiceDescriptionAsTablesView in this.oneServiceDescriptionAsTablesViews)
            {
                foreach (string key in oneServiceDescriptionAsTablesView.MapMethods.Keys)
                {
                    this.mapMethods[key] = oneServiceDescriptionAsTablesView;
                }
            }
        }

        public ViewMultipleServiceDescriptionsAsTables(IList<IOneServiceDescription> serviceDescriptions)
        {
            this.oneServiceDescriptionAsTablesViews = new List<ViewOneServiceDescriptionAsTables>();
            foreach (IOneServiceDescription serviceDescription in serviceDescriptions)
            {
                var treeToTableHelper = new ViewOneServiceDescriptionAsTables(serviceDescription);
                this.oneServiceDescriptionAsTablesViews.Add(treeToTableHelper);
            }

            this.updateMapMethods();
        }

        public override List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> GetTables(string path)
        {
            path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '"');
            path = path.Trim();
            if (String.Empty == path)
            {
                throw new ArgumentException("\"\" == path in ViewMultipleServiceDescriptionsAsTables.GetTables()");
            }

            string mthdName = this.getMethodName(path);
            if (!this.mapMethods.ContainsKey(mthdName))
            {
                throw new Exception("invalid path [ " + path + "]");
            }
            return this.mapMethods[mthdName].GetTables(path);
        }

        public override List<DataColumn> GetColumns(string path)
        {
            path = path.Trim();
            string mthdName = this.getMethodName(path);
            if (!this.mapMethods.ContainsKey(mthdName))
            {
                throw new Exception("invalid path [ " + path + "]");
            }
            return this.mapMethods[mthdName].GetColumns(path);
        }
    }
}
