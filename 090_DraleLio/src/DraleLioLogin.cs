using System;
using System.Collections.Generic;

using System.IO;

using Google.GData.Client;
using Google.GData.Documents;

namespace DraleLio
{
	/// <summary>
	/// Wraps one signed-in session; Login must succeed before any other public call, and a second
	/// Login on the same instance throws.
	/// </summary>
	class DraleLioLogin
	{
		Google.GData.Documents.DocumentsService service = null;
		private bool loggedIn;

		string applicationName = "DraleLioLogin";
		Google.Documents.DocumentsRequest docsRequest = null;

		private static object _LockMimeTypes = new object();

		public DraleLioLogin()
		{
		}

		private void CheckLoggedIn()
		{
			if (!loggedIn)
			{
                throw new System.ApplicationException("No logged in.");
			}
		}

        public void Login(string strUserID, string strPassword)
		{
			if (loggedIn)
			{
                throw new System.ApplicationException("Already logged in.");
			}

			// Only an AuthenticationException resets the fields; any other failure leaves loggedIn
			// false but service may already be set.
			try
			{
				service = new DocumentsService(applicationName);
				((GDataRequestFactory)service.RequestFactory).KeepAlive = false;

                // set the login credentials for the sevice
				service.setUserCredentials(strUserID, strPassword);

				// query the feed to check that this actually worked
				var query = new DocumentsListQuery();
                // One entry is enough to prove the credentials, since setUserCredentials alone
                // does not contact the server.
                query.NumberToRetrieve = 1;
				service.Query(query);

				// Set only after the probe query returned, so a rejected password never marks the
				// session as logged in.
				loggedIn = true;

				// A second request object is built for the Google.Documents calls that look up and
				// create folders; it uses the same credentials.
				var settings = new Google.GData.Client.RequestSettings(applicationName, strUserID, strPassword);
				docsRequest = new Google.Documents.DocumentsRequest(settings);
			}
			catch (Google.GData.Client.AuthenticationException ex)
			{
				loggedIn = false;
				service = null;
				docsRequest = null;
				throw ex;
			}
		}

		public void Logout()
		{
			// docsRequest is not cleared here, but CheckLoggedIn blocks the methods that use
			// service.
			loggedIn = false;
			service = null;
		}

		/// <summary>
		/// List all documents in the root folder.
		/// </summary>
		private DocumentsFeed GetDocs()
		{
			CheckLoggedIn();

			var query = new DocumentsListQuery();
			var docs = service.Query(query);

			return docs;
		}

		/// <summary>
		/// retrieves the contents of the documents in a requested folder
		/// </summary>
		/// <param name="folderResourceId"></param>
		private DocumentsFeed RetrieveDocsInFolder(string folderResourceId)
		{
			CheckLoggedIn();

			String folderUri;

			// A null or empty id means the account's root listing rather than a folder feed.
			if (string.IsNullOrEmpty(folderResourceId))
			{
				folderUri = DocumentsListQuery.documentsBaseUri;
			}
			else
			{
				folderUri = string.Format(DocumentsListQuery.foldersUriTemplate, folderResourceId);
			}

			var request = new DocumentsListQuery(folderUri);

			DocumentsFeed feed = service.Query(request);

			return feed;
		}

		private DocumentsFeed GetFolders()
		{
			CheckLoggedIn();

			var query = new FolderQuery("root");
			var docs = service.Query(query);

			return docs;
		}

		/// <summary>
		/// Returns the feed entry to a specified path
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns></returns>
		private DocumentEntry GetFolderEntry(string strPath, bool bCreateIfNotExists)
		{
			// Walks the path one segment at a time from the root, matching folder titles
			// case-insensitively and taking the first match. Returns null for an empty path, or
			// when a segment is missing and bCreateIfNotExists is false.
			CheckLoggedIn();

			DocumentEntry folder = null;         // used when creating a folder

			var docs = GetFolders();

			char[] splitter = { '\\', '/' };
			// Both separators are accepted and empty segments are dropped, so "a//b/" and "a\b"
			// both resolve to the two folders a and b.
			string[] vFolders = strPath.Split(splitter,StringSplitOptions.RemoveEmptyEntries);
			foreach (string strF in vFolders)
			{
				bool bFound = false;
				foreach (DocumentEntry entry in docs.Entries)
				{
					if (entry.IsFolder &&
						entry.Title.Text.Equals(strF, StringComparison.InvariantCultureIgnoreCase))
					{
						// The next segment is searched only inside the folder just matched, so
						// "a/b" never finds a b that sits in the root.
						docs = RetrieveDocsInFolder(entry.ResourceId);
						folder = entry;
						bFound = true;
						break;
					}
				}
				if (!bFound)
				{
					if (bCreateIfNotExists)
					{
						// create folder in collection
						Google.Documents.Document newFolder = CreateFolder(folder, strF);

						docs = RetrieveDocsInFolder(newFolder.ResourceId);
						folder = newFolder.DocumentEntry;
					}
					else
					{
						return null;
					}
				}
			}

			return folder;
		}

		/// <summary>
		/// Return all entries in given folder.
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns></returns>
		private DocumentsFeed GetFolderContent(string strPath)
		{
			DocumentsFeed content = null;

			var entry = GetFolderEntry(strPath, false);
			if (entry != null)
			{
				content = RetrieveDocsInFolder(entry.ResourceId);
			}

			return content;
		}



		private Google.Documents.Document GetDocumentFolder(string folderResourceId)
		{
			var folders = docsRequest.GetFolders();

			foreach (var f in folders.Entries)
			{
				if (f.ResourceId == folderResourceId)
				{
					return f;
				}
			}

			return null;
		}

		private Google.Documents.Document GetDocument(string docResourceId)
		{
			var docs = docsRequest.GetDocuments();
			foreach (var d in docs.Entries)
			{
				if (d.ResourceId == docResourceId)
				{
					return d;
				}
			}

			return null;
		}

		private Google.Documents.Document CreateFolder(Google.Documents.Document folderParent, string folderTitle)
		{
			Google.Documents.Document folder = new Google.Documents.Document();
			folder.Type = Google.Documents.Document.DocumentType.Folder;
			folder.Title = folderTitle;

			var folderUri = folderParent == null ? DocumentsListQuery.documentsBaseUri :
				string.Format(DocumentsListQuery.foldersUriTemplate, folderParent.ResourceId);
			var uri = new Uri(folderUri);

			Google.Documents.Document f = docsRequest.Insert<Google.Documents.Document>(uri, folder);

			return f;
		}

		private Google.Documents.Document CreateFolder(Google.GData.Documents.DocumentEntry folderParentEntry,
															string folderTitle)
		{
			Google.Documents.Document newFolder = null;

			// A null parent means the root; a non-folder parent is rejected.
			if ((folderParentEntry == null) || (folderParentEntry.IsFolder))
			{
				Google.Documents.Document parentFolder = null;

				if (folderParentEntry != null)
				{
					// The GData entry has to be mapped to a Google.Documents.Document by
					// ResourceId before it can be used as an Insert target.
					parentFolder = GetDocumentFolder(folderParentEntry.ResourceId);
					if (parentFolder == null)
					{
                        throw new System.ApplicationException("Create folder - Parent folder not found.");
					}
				}

				newFolder = CreateFolder(parentFolder, folderTitle);
			}
			else
			{
                throw new System.ApplicationException("Create folder - Parent folder is not a folder.");
			}

			return newFolder;
		}



		/// <summary>
		/// Move the given document to the root folder.
		/// </summary>
		/// <param name="folderResourceId"></param>
		/// <param name="docResourceId"></param>
		private void MoveDocumentTo(string folderResourceId, string docResourceId)
		{
			// construct the entry id we want to move
			string sUri = DocumentsListQuery.documentsBaseUri + "/" + docResourceId;
			Uri uriEntryId = new Uri(sUri);

			AtomEntry entryMove = new AtomEntry();
			entryMove.Id = new AtomId(sUri);

			// create folder (target) feed
			string folderUri = string.Format(DocumentsListQuery.foldersUriTemplate, folderResourceId);
			Uri folder = new Uri(folderUri);

			service.EntrySend(folder, entryMove, GDataRequestType.Insert);
		}

		private DocumentEntry UploadFileToFolder(string filePath, string title, string folderResourceId)
		{
			if (string.IsNullOrEmpty(filePath))
			{
                throw new System.ArgumentException("[UploadFileToFolder]: null passed for required parameters");
			}

			if (string.IsNullOrEmpty(title))
			{
				title = Path.GetFileNameWithoutExtension(filePath);
			}

			DocumentEntry newEntry = null;

			// Open the file and pass a FileStream to the Insert() method.
			FileInfo fileInfo = new FileInfo(filePath);
			// FileShare.ReadWrite lets the upload read a file that another program still has open
			// for writing.
			FileStream fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
				ZalviRo.Interop.DVMisc dvmisc = new ZalviRo.Interop.DVMisc();
                string content_type = dvmisc.GetMimeType(filePath);

				// Unknown extensions are rejected before anything is sent, so no empty entry is
				// created on the server.
				if (content_type == null)
				{
					throw new System.ArgumentException("[UploadFileToFolder]: File extension '" + fileInfo.Extension.ToLower() + "' is not recognized as valid.");
				}

				// Upload the file to the given folder
				string folderUri = string.Format(DocumentsListQuery.foldersUriTemplate, folderResourceId);
				newEntry = service.Insert(new Uri(folderUri), fileStream, content_type, title) as DocumentEntry;
			}
			finally
			{
				// don't forget to hang up... nicely, otherwise you won't be able to upload another file for 10 seconds.
				fileStream.Close();
			}

			return newEntry;
		}

		private DocumentEntry ReplaceDocContents(DocumentEntry entryToUpdate, string replacementFileName)
		{
			DocumentEntry updatedEntry = null;

			FileInfo fileInfo = new FileInfo(replacementFileName);

			FileStream fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
				ZalviRo.Interop.DVMisc dvmisc = new ZalviRo.Interop.DVMisc();
				string content_type = dvmisc.GetMimeType(replacementFileName);

				if (content_type == null)
				{
					throw new System.ArgumentException("[ReplaceDocContents]: File extension '" + fileInfo.Extension.ToLower() + "' is not recognized as valid.");
				}

				// Setting this will cause the update to fail if the document on the server has been modified since the client received the version to update.
				Google.GData.Client.GDataRequestFactory requestFactory = ((Google.GData.Client.GDataRequestFactory)service.RequestFactory);
				// The header is appended to the shared request factory, so it would also go out
				// with every later request if it were not removed.
				requestFactory.CustomHeaders.Add("If-Match: " + entryToUpdate.Etag);
				try
				{
					service.RequestFactory = requestFactory;

					// The title is taken from the existing entry, so a replacement keeps its name on
					// the server.
					updatedEntry = service.Update(new Uri(entryToUpdate.MediaUri.ToString()), fileStream, content_type, entryToUpdate.Title.Text) as DocumentEntry;
				}
				finally
				{
					// remove unwanted header
					requestFactory.CustomHeaders.RemoveAt(requestFactory.CustomHeaders.Count - 1);
				}
			}
			finally
			{
				// don't forget to hang up... nicely, otherwise you won't be able to upload another file for 10 seconds.
				fileStream.Close();
			}

			return updatedEntry;
		}

		/// <param name="strFileSrc">full file path</param>
		/// <param name="strFileDst">(folder) path + filename</param>
		/// <param name="bReplace">true to replace existing document</param>
		public void Upload(string strFileSrc, string strFileDst, bool bReplace)
		{
			CheckLoggedIn();

			string strFolder = Path.GetDirectoryName(strFileDst);
			string strName = Path.GetFileName(strFileDst);
			// A destination ending in a separator has no file name; null then lets the upload fall
			// back to the source file name.
			if (strName.Length == 0)
				strName = null;

			string strFolderID = null;
			// Missing folders along the path are created before the upload, so it never fails
			// because a folder is absent.
			var folder = GetFolderEntry(strFolder, true);
			if (folder != null)
			{
				strFolderID = folder.ResourceId;
			}
			var docs = RetrieveDocsInFolder(strFolderID);

			// replace existing document or spreadsheet with the same name
			if (bReplace)
			{
				foreach (DocumentEntry entry in docs.Entries)
				{
					if (entry.IsFolder == false &&
						entry.Title.Text.Equals(strName, StringComparison.InvariantCultureIgnoreCase))
					{
						string ext = Path.GetExtension(strFileSrc).ToLower();
						// The && binds tighter than ||, so only .xl* files replace spreadsheets
						// and only .pdf files replace PDFs; any other match falls through to a new
						// upload.
						if (ext.StartsWith(".xl") && entry.IsSpreadsheet ||	// Excel
						    ext == ".pdf" && entry.IsPDF)							// PDF
						{
							ReplaceDocContents(entry, strFileSrc);
							// Only the first matching entry is replaced.
							return;
						}
					}
				}
			}
			// With no folder path the file goes to the root through the service's own upload call.
			if (folder != null)
			{
				UploadFileToFolder(strFileSrc, strName, folder.ResourceId);
			}
			else
			{
				service.UploadDocument(strFileSrc, strName);
			}
		}
	}
}
