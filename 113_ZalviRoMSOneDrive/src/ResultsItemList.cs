/*
 * Collects Graph result pages as OneDriveItem objects. For a children page, each item is converted
 * as it is. For a shared-with-me page, an entry without a file, folder or package facet is built
 * from its RemoteItem.
 */
namespace ZalviRo.MS.OneDrive
{
    using System.Collections.Generic;
    using global::Microsoft.Graph;

    internal class ResultsItemList : List<OneDriveItem>
    {
        public void Add(IDriveItemChildrenCollectionPage driveItems)
        {
            if (driveItems.Count > 0)
            {
                foreach (var driveItem in driveItems)
                {
                    Add(new OneDriveItem(driveItem));
                }
            }
        }

        /// <summary>
        /// A shared entry with none of the three facets has its details in RemoteItem, so the item
        /// is built from that.
        /// </summary>
        public void Add(IDriveSharedWithMeCollectionPage driveItems)
        {
            if (driveItems.Count > 0)
            { 
                foreach (var driveItem in driveItems)
                {
                    if (driveItem.File == null && driveItem.Folder == null && driveItem.Package == null)
                    {
                        var ri = driveItem.RemoteItem;
                        Add(new OneDriveItem(ri));
                    }
                    else
                    { 
                        Add(new OneDriveItem(driveItem));
                    }
                }
            }
        }
    }
}
