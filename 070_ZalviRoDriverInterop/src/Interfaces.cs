namespace ZalviRo.Driver.Interop {

	#region usings
	using System;
	using System.Collections.Generic;

	using System.Runtime.InteropServices;

	using ZalviRo.Driver.WCF;
	using ZalviRo.Driver.WCF.MenuBuilder;
	#endregion

	#region Explicit Interfaces

	/// <summary>
	/// COM clients bind to this GUID and to the member order, so a new member goes at the end or
	/// into a new interface rather than being inserted.
	/// </summary>
	[ComVisible(true), Guid("B5E487A8-3B81-4693-AA3C-86317427E324")]
	public interface IFileManagement {
		/// <summary>
		/// Check if a file exists
		/// </summary>
		/// <param name="path">[in] path of the file to be checked</param>
		/// <returns>true if the file exists, else false</returns>
		[ComVisible(true)]
		bool FileExists(string path);

		/// <summary>
		/// Check if a folder exists
		/// </summary>
		/// <param name="path">[in] path of the folder to be checked</param>
		/// <returns>true if the folder exists, else false</returns>
		[ComVisible(true)]
		bool DirectoryExists(string path);

		/// <summary>
		/// Moves the specified file.
		/// </summary>
		/// <param name="srcPath">[in] The source file path.</param>
		/// <param name="dstPath">[in] The destination file path.</param>
		/// <param name="bAddExtension">[in] If true, dstFilePath can have or not its extension, else it must have it</param>
		[ComVisible(true)]
		void Move(string srcPath, string dstPath, bool bAddExtension);

		/// <summary>
		/// Deletes the specified path.
		/// </summary>
		/// <param name="path">[in] File to be deleted</param>
		[ComVisible(true)]
		void DeleteFile(string path);

		/// <summary>
		/// Deletes the specified path.
		/// </summary>
		/// <param name="path">[in] Directory to be deleted.</param>
		/// <param name="bRecursive">[in] true to remove directories, subdirectories, and files in path; otherwise false.</param>
		[ComVisible(true)]
		void DeleteDirectory(string path, bool bRecursive);

		/// <summary>
		/// Make sure that a path exists. If not, create it.
		/// </summary>
		/// <param name="path">[in] Path.</param>
		[ComVisible(true)]
		void CreateDirectory(string path);

		/// <summary>
		/// Save a file content
		/// </summary>
		/// <param name="filePath">[in] The path of the file to save.</param>
		/// <param name="content">[in] Content of the file to save.</param>
		[ComVisible(true)]
		void SaveFileJSON(string filePath, string content);

		/// <summary>
		/// There is one saver per FileEncoding member. Only WFV and the generic SaveFile take raw
		/// bytes; JSON, Text and PNG take a string.
		/// </summary>
		[ComVisible(true)]
		void SaveFileWFV(string filePath, Byte[] content);

		[ComVisible(true)]
		void SaveFileText(string filePath, string content);

		[ComVisible(true)]
		void SaveFilePNG(string filePath, string content);

		[ComVisible(true)]
		void SaveFile(string path, Byte[] content);

		/// <summary>
		/// Get the content of a folder
		/// </summary>
		/// <param name="path">[in] Path of the folder.</param>
		/// <param name="searchPattern">[in] The search string to match against the names of files in a path.</param>
		[ComVisible(true)]
		ZalviRoFile[] GetFolderContent(string path, string searchPattern);

		/// <summary>
		/// Get all the .FMT files of the user
		/// </summary>
		/// <param name="user">[in] User name.</param>
		[ComVisible(true)]
		string[] GetUserFMTFiles(string user);
	}

	[ComVisible(true), Guid("668354CA-64BA-4DF9-905A-E6FF812DB5D5")]
	public interface IMenuBuilderManagement {
#pragma warning disable S100 // Methods and properties should be named in pascal case
		[ComVisible(true)]
		void InitMigrationSettings(string _oldCustomIcoPath, string _customIcoPath);

#pragma warning restore S100 // Methods and properties should be named in pascal case
		[ComVisible(true)]
		ZalviRoMenu LoadWebMenu(string path);

		[ComVisible(true)]
		void SaveWebMenu(ZalviRoMenu zalviroMenu, string filepath);

		[ComVisible(true)]
		ZalviRoOutputFormat[] GetExportOutputFormats();

		[ComVisible(true)]
		string[] GetQueriesNames(string wfvFilePath);

		[ComVisible(true)]
		string[] GetReportsNames(string wfvFilePath);

		[ComVisible(true)]
		string[] GetCubesNames(string wfvFilePath);

		[ComVisible(true)]
        Dictionary<string, string[]> GetAllMimeTypes();
    }

	[ComVisible(true), Guid("882BC4A4-A2DC-4A0D-BD2C-7CF1BCEF39C7")]
	public interface IOAuth2Helper {
		/// <summary>
		///  Creates the OAuth2 ID used for authentication of SSD to SDF for old solutions.
		/// </summary>
		[ComVisible(true)]
		void CreateOAuth2ClientIDForSSD();
	}

	[ComVisible(true), Guid("E9BF2DED-8AB0-4F9D-A0A0-1294BF68EAA1")]
	public interface IZalviRoLogManagement {
		/// <summary>
		/// Log an information to Scheduler log file
		/// </summary>
		/// <param name="sourceItem">[in] Source producting the log event</param>
		/// <param name="eventID">[in] Event identifier</param>
		[ComVisible(true)]
		void LogSchedulerInfo(string sourceItem, Int32 eventID);

		/// <summary>
		/// Log an error to Scheduler log file
		/// </summary>
		/// <param name="sourceItem">[in] Source producting the log event</param>
		/// <param name="eventID">[in] Event identifier</param>
		/// <param name="errMessage">[in] Error message</param>
		[ComVisible(true)]
		void LogSchedulerError(string sourceItem, Int32 eventID, string errMessage);
	}

	/// <summary>
	/// COM callers cannot rely on .NET finalization timing, so releasing the object and requesting
	/// a collection are exposed as explicit calls.
	/// </summary>
	[ComVisible(true), Guid("C79436B1-9083-486A-8D55-3994CEA0D18B")]
	public interface IZalviRoDriverInteropDisposable {
		void Dispose();

#pragma warning disable S100 // Methods and properties should be named in pascal case
		void CollectGarbage(Int32 generation, Int32 mode, bool blocking);
#pragma warning restore S100 // Methods and properties should be named in pascal case
	}
	#endregion

	#region Internal enum

	/// <summary>
	/// This is a flags set, so values combine: OutputDebugString | LogFile is 3 and traces to both.
	/// Zero and None are both 0, the empty set. HasFlag(None) is true for every value, so test for
	/// "nothing" with == None instead.
	/// </summary>
	[Flags]
	enum TraceCallMode {
		Zero = 0,
		None = 0,
		OutputDebugString = 1,
		LogFile = 2
	}

	#endregion
}
