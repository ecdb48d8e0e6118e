/*
 * Declares the COM contract for file work: an enum of file formats and an interface for existence
 * checks, moving, deleting, creating directories, saving content and listing folder content. Both
 * types carry fixed GUIDs, and COM clients bind to them through those GUIDs.
 */
namespace ZalviRo.Driver.Interop
{
	using ZalviRo.Driver.WCF;
	using System;
	using System.Runtime.InteropServices;
	using System.ServiceModel;

	[ComVisible(true), Guid("29C18F3A-24BE-41CC-ADF8-4BB5EE6A9A17")]
	public enum FileEncoding
	{
		/// <summary>
		/// These members have no explicit values, so they number 0 to 3 in declaration order.
		/// Inserting or reordering a member changes the numbers that COM callers see.
		/// </summary>
		JSON,
		Text,
		WFV,
		PNG
	}

	[ComVisible(true), Guid("B5E487A8-3B81-4693-AA3C-86317427E324")]
	public interface IFileManagement
	{
		[ComVisible(true)]
		bool FileExists(string path);

		[ComVisible(true)]
		bool DirectoryExists(string path);

		[ComVisible(true)]
		void Move(string srcPath, string dstPath, bool bAddExtension);

		[ComVisible(true)]
		void DeleteFile(string path);

		[ComVisible(true)]
		void DeleteDirectory(string path, bool bRecursive);

		[ComVisible(true)]
		void CreateDirectory(string path);

		[ComVisible(true)]
		void SaveFileJSON(string filePath, string content);

		[ComVisible(true)]
		void SaveFileWFV(string filePath, byte[] content);

		[ComVisible(true)]
		void SaveFileText(string filePath, string content);

		[ComVisible(true)]
		void SaveFilePNG(string filePath, string content);

		[ComVisible(true)]
		void SaveFile(string path, byte[] content);

		[ComVisible(true)]
		ZalviRoFile[] GetFolderContent(string path, string searchPattern);

		[ComVisible(true)]
		string[] GetUserFMTFiles(string user);
	}
}
