/*
 * Wraps a Drive v2 file list request as a lazy sequence of pages, each page yielding its files. No
 * request runs until enumeration starts, and each page costs one synchronous Execute call.
 */
using System.Collections.Generic;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;

namespace ZalviRo.Google.Drive.InfraStructure.PageTokens;

internal class FileListRequest : IRequest<FileList, global::Google.Apis.Drive.v2.Data.File>
{
    private FilesResource.ListRequest lst;
    public FileListRequest(FilesResource.ListRequest lst)
    {
        this.lst = lst;
    }

    public IEnumerable<IResponse<global::Google.Apis.Drive.v2.Data.File>> AsEnumerable()
    {
        var lst2 = lst.Execute();
        while (lst2 is not null)
        {
            // Paging ends at a page with no items or no next-page token. Otherwise the token is
            // stored on the shared request, where it stays set after enumeration finishes.
            if (lst2.Items is null)
                yield break;
            yield return new FileListResponse(lst2);
            if (lst2.NextPageToken is null)
                yield break;
            lst.PageToken = lst2.NextPageToken;
            lst2 = lst.Execute();
        }
    }
}

internal class FileListResponse : IResponse<global::Google.Apis.Drive.v2.Data.File>
{
    private FileList lst2;
    public FileListResponse(FileList lst2)
    {
        this.lst2 = lst2;
    }

    public IEnumerable<global::Google.Apis.Drive.v2.Data.File> AsEnumerable()
    {
        if (lst2.Items is not null)
        {
            foreach (var al in lst2.Items)
                yield return al;
        }
    }
}
