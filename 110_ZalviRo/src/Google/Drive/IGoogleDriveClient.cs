using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using ZalviRo.Configuration;
using ZalviRo.Google.Drive.Configuration;
using ZalviRo.Google.InfraStructure;
using Google.Apis.Download;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Services;
using Google.Apis.Upload;

namespace ZalviRo.Google.Drive;

/// <summary>
/// Describes the type of a Google drive item.
/// </summary>
[Guid("72A8BD60-3C2C-48F5-AA5D-D1F0FA84D93D")]
[ComVisible(true)]
public enum GoogleDriveItemType
{
    /// <summary>
    /// Represents a normal file.
    /// </summary>
    Zero = File,

    /// <summary>
    /// Represents a normal file.
    /// </summary>
    File = 0,

    /// <summary>
    /// Represents the Root of the drive.
    /// </summary>
    Root = 1,

    /// <summary>
    /// Represents a folder of the drive.
    /// </summary>
    Folder = 2,
}

/// <summary>
/// Describes a Google drive item.
/// </summary>
[Guid("B5812D51-4828-4030-8D77-8264DEAA919E")]
[ComVisible(true)]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IGoogleDriveItem
{
    /// <summary>
    /// Gets the type of the drive item.
    /// </summary>
    /// <seealso cref="GoogleDriveItemType"/>
    GoogleDriveItemType Type
    {
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        get;
    }

    /// <summary>
    /// Gets the Id of the drive item.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Gets the title of the drive item.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Gets the size of the drive item. Only files have non-zero size.
    /// </summary>
    long Size { get; }

    /// <summary>
    /// Gets the mime type of the drive item. See table here: https://developers.google.com/drive/mime-types.
    /// </summary>
    string MimeType { get; }

    /// <summary>
    /// Gets a boolean value indicating if the drive item is in the trashcan.
    /// </summary>
    bool Trashed { get; }

    /// <summary>
    /// Gets all the parents of the drive item in the drive's hierarchy. Normally, there is only one parent, except for files that are shared.
    /// </summary>
    string[] ParentsId { get; }
}

/// <summary>
/// Describes the main interface for accessing Google Drive files.
/// </summary>
[Guid("CC6A0D59-3D45-46CF-BE8A-2EAC9F0DE338")]
[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
[ComVisible(true)]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IGoogleDriveClient
{
    /// <summary>
    /// Gets the Google drive client Id.
    /// </summary>
    string ClientId { get; }

    /// <summary>
    /// Creates a password helper for tokens cache files.
    /// </summary>
    /// <returns></returns>
    /// <seealso cref="IGoogleDriveClient.SetPasswordHelper" />
    ITokenFilePasswordHelper CreateTokenCache();

    /// <summary>
    /// Gets a list of all users having cached tokens.
    /// </summary>
    /// <returns></returns>
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "We have been asked for a GetTokenUsers that returns an array.")]
    string[] GetTokenCacheUsers();

    /// <summary>
    /// Gets the token cache file path for a given user.
    /// </summary>
    /// <param name="userId">The user Id.</param>
    /// <returns></returns>
    string GetTokenCacheFilePath(string userId);

    /// <summary>
    /// Deletes the token cache for a given user.
    /// </summary>
    /// <param name="userId">The user Id.</param>
    void DeleteTokenCacheUser(string userId);

    /// <summary>
    /// Sets the credentials to be used to access the drive. The helper <see cref="IGoogleDriveClient.CreateTokenCache" /> must be used to call this one.
    /// </summary>
    /// <param name="userId">The user Id for which to use its cached tokens.</param>
    /// <param name="password">The password for accessing the token cache file.</param>
    void SetCredentials(string userId, string? password = null);

    /// <summary>
    /// Sets the credentials to be used to access the drive. The helper <see cref="IGoogleDriveClient.CreateTokenCache" /> must NOT be used to call this one.
    /// </summary>
    /// <param name="userId">The user Id for which to use its cached tokens.</param>
    /// <param name="password">The password for accessing the token cache file.</param>
    void SetCredentials2(string userId, string? password = null);

    /// <summary>
    /// Registers a helper for managing the dialog box for asking for token cache file password.
    /// </summary>
    /// <param name="hlp">The password helper.</param>
    void SetPasswordHelper(ITokenFilePasswordHelper hlp);

    /// <summary>
    /// Gets the Id of the current user.
    /// </summary>
    /// <returns></returns>
    string Me();

    /// <summary>
    /// Returns the Id of a given item path in the drive. Use slashes as path separators.
    /// </summary>
    /// <param name="path">The path of the drive item.</param>
    /// <returns></returns>
    string GetId(string path);

    /// <summary>
    /// Lists the items of a folder. If folderId is an empty string, the content of the root folder is returned.
    /// </summary>
    /// <param name="folderId">The Id of the folder.</param>
    /// <param name="includeTrashed">Pass true to include trashed items.</param>
    /// <returns>An array of <see cref="IGoogleDriveItem"/></returns>
    /// <seealso cref="IGoogleDriveItem" />
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This is just an array, not a collection property.")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not necessary")]
    IGoogleDriveItem[] List(string folderId = "root", bool includeTrashed = false);

    /// <summary>
    /// Uploads a file to a given folder.
    /// </summary>
    /// <param name="filePath">The path of the file to upload.</param>
    /// <param name="targetFolderId">The Id of the destination folder.</param>
    /// <param name="targetFileName">Pass an empty string to use the same file name as the source file.</param>
    /// <param name="updateExistingFile">true to update an existing file in the destination folder; false to always create a new file.</param>
    /// <returns>An <see cref="IGoogleDriveItem"/> describing the uploaded file.</returns>
    /// <seealso cref="IGoogleDriveItem" />
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "0#")]
    IGoogleDriveItem Upload(string filePath, string? targetFolderId, string? targetFileName = null, bool updateExistingFile = true);

    /// <summary>
    /// Deletes a drive item.
    /// </summary>
    /// <param name="itemId">The Id of the drive item to delete.</param>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "1#")]
    void Delete(string itemId);
}
