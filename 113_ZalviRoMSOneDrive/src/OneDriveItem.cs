/*
 * Turns Graph DriveItem and RemoteItem objects into flat, settable items for COM callers. The kind
 * is chosen by the first facet present, checked in the order file, folder, package, else Unknown.
 * A missing size becomes 0. Display joins the name, kind and size. An item that points to a remote
 * item gets a nested OneDriveItem built from it.
 */
namespace ZalviRo.MS.OneDrive
{
    using global::Microsoft.Graph;
	using System;

	internal class OneDriveItem : IOneDriveItem, IOneDriveItem2
    {
        public OneDriveItem(DriveItem fileOrFolder)
        {
            // An item with no file facet but a folder facet becomes Folder. An item with none of
            // the three facets becomes Unknown.
            Type = (fileOrFolder.File != null ? OneDriveItemType.File : (fileOrFolder.Folder != null ? OneDriveItemType.Folder : (fileOrFolder.Package != null ? OneDriveItemType.Package: OneDriveItemType.Unknown)));
            Name = fileOrFolder.Name;
            Id = fileOrFolder.Id;
            Size = fileOrFolder.Size.GetValueOrDefault();
            // For example, a 1200-byte file named a.txt shows as "a.txt (File) 1200".
            Display = fileOrFolder.Name + " (" + Type + ") " + Size;

            if (fileOrFolder.RemoteItem != null)
            {
                RemoteItem = new OneDriveItem(fileOrFolder.RemoteItem);
            }

            this.CreatedDateTime = fileOrFolder.CreatedDateTime;
            this.LastModifiedDateTime = fileOrFolder.LastModifiedDateTime;
            if (fileOrFolder.File != null)
            {
                this.MimeType = fileOrFolder.File.MimeType;
            }
        }

        /// <summary>
        /// Built from a RemoteItem. This constructor sets neither MimeType nor RemoteItem.
        /// </summary>
        public OneDriveItem(RemoteItem ri)
        {
            Type = (ri.File != null ? OneDriveItemType.File : (ri.Folder != null ? OneDriveItemType.Folder : (ri.Package != null ? OneDriveItemType.Package : OneDriveItemType.Unknown)));
            Name = ri.Name;
            Id = ri.Id;
            Size = ri.Size.GetValueOrDefault();
            Display = ri.Name + " (" + Type + ") " + Size;

            this.CreatedDateTime = ri.CreatedDateTime;
            this.LastModifiedDateTime = ri.LastModifiedDateTime;
        }

        public OneDriveItemType Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        
        public string Display { get; set; }

        public IOneDriveItem RemoteItem { get; set; }


        #region IOneDriveItem2 Members

        public DateTimeOffset? CreatedDateTime { get; set; }

        public DateTimeOffset? LastModifiedDateTime { get; set; }

        public string MimeType { get; set; }

        #endregion


        /// <summary>
        /// Size is formatted with no decimals and digit grouping from the current culture, for
        /// example 1234567 as "1,234,567" in en-US.
        /// </summary>
        public override string ToString()
        {
			// ReSharper disable once UseStringInterpolation
            return Name + ", " + Id + ", " + global::Microsoft.VisualBasic.Strings.FormatNumber(Size, 0) + ", " + LastModifiedDateTime;
        }
    }
}
