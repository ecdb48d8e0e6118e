/*
 * WCF data contract for one entry returned by GetFolderContent: its name, whether it is a folder,
 * and its extension.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF
{
    /// <summary>
    /// represent a windows file
    /// </summary>
    [DataContract]
    public struct ZalviRoFile
    {
        [DataMember]
        public String FileName;

        [DataMember]
        public bool IsFolder;

        [DataMember]
        public String Extension;

    }
}
