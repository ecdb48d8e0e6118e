/*
 * Turns a Drive v2 file record into a read-only item. FromFile copies the trash flag, parent ids,
 * type and parsed size once, and the private setters keep the properties fixed afterwards.
 */
using System.Collections.Generic;


namespace ZalviRo.Google.Drive
{
    internal class GoogleDriveItem: IGoogleDriveItem
    {
        static public GoogleDriveItem 
        FromFile(
            global::Google.Apis.Drive.v2.Data.File file
            )
        {
            // A Trashed label with no value counts as not trashed.
            bool trashed = file.Labels.Trashed.HasValue ? file.Labels.Trashed.Value : false;
 
            var parentsId = new List<string>();
            // With no parents the item gets an empty array, not null.
            if (   file.Parents != null)
                foreach (var parent in file.Parents)
                    parentsId.Add(parent.Id);

            GoogleDriveItemType type;
            // Only the Drive folder MIME type maps to Folder; every other type falls to Zero.
            if (file.MimeType == "application/vnd.google-apps.folder")
                 type = GoogleDriveItemType.Folder;
            else type = GoogleDriveItemType.Zero;

            var item = new GoogleDriveItem()
            {
                 Type       = type
                ,Id         = file.Id
                ,Title      = file.Title
                ,MimeType   = file.MimeType
                ,Trashed    = trashed
                ,ParentsId  = parentsId.ToArray()
            };

            long size; 
            // FileSize arrives as a string; when it is null or not a number, Size keeps its
            // default of 0.
            if (long.TryParse(file.FileSize, out size))
                item.Size = size;
            
            return item;
        }

        public GoogleDriveItemType  Type    { get; private set; }
        public string               Id      { get; private set; }
        public string               Title   { get; private set; }
        public long                 Size    { get; private set; }
        public string               MimeType{ get; private set; }
        public bool                 Trashed { get; private set; }
        public string[]             ParentsId { get; private set; }
    }
}
