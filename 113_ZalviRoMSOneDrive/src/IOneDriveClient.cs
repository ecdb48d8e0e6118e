namespace ZalviRo.MS.OneDrive
{
    using System;
    using System.Runtime.InteropServices;
    using ZalviRo.Google.InfraStructure;

    /// <summary>
    /// Kind of a OneDrive item, from its facets.
    /// </summary>
    [ComVisible(true)]
    public enum OneDriveItemType
    {
        Unknown = 0,
        File = 1,
        Folder = 2,
        Package = 3,
    }

    /// <summary>
    /// A OneDrive item as COM callers see it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOneDriveItem
    {
        OneDriveItemType Type { get; }
        string Id { get; }
        string Name { get; }
        long Size { get; }
        string Display { get; }
        IOneDriveItem RemoteItem { get; }
    }

    /// <summary>
    /// The dates and MIME type of an item.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOneDriveItem2
    {
        DateTimeOffset? CreatedDateTime { get; }
        DateTimeOffset? LastModifiedDateTime { get; }
        string MimeType { get; }
    }

    /// <summary>
    /// The OneDrive client's COM interface.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOneDriveClient
    {
        string ClientId { get; }
        bool ThrowOriginalException { get; set; }
        bool NoCache { get; set; }
        ITokenFilePasswordHelper CreateTokenCache();
        string[] GetTokenCacheUsers();
        string GetTokenCacheFilePath(string userId);
        void DeleteTokenCacheUser(string userId);
        void SetCredentials(string userId, string password = null);
        void SetCredentials2(string userId, string password = null);
        void SetPasswordHelper(ITokenFilePasswordHelper hlp);
        string Me();
        string GetId(string path);
        IOneDriveItem[] List(string folderId);
        IOneDriveItem Upload(string filePath, string targetFolderId, string targetFileName);
        void Delete(string itemId);
    }
}
