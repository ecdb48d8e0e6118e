/*
 * WCF service contract for remote file handling: clients test whether files or directories exist,
 * move, delete and create them, save content in several forms, and list folder contents or a
 * user's FMT files. Every member is an OperationContract, so paths travel as plain strings and are
 * resolved by whichever process implements the service, not by the caller.
 */
using System;
using System.ServiceModel;

//--------------------------------------------------------------------------
// MAIN SERVICE CONTRACT INTERFACE
//--------------------------------------------------------------------------

namespace ZalviRo.Driver.WCF
{
    /// <summary>
    /// main service interface - contain all implemented methods
    /// </summary>
    [ServiceContract]
    public interface IFileManager
    {
        [OperationContract]
        bool FileExists(String path);
        
        [OperationContract]
        bool DirectoryExists(String path );

        [OperationContract]
        void Move(String srcPath, String dstPath, bool bAddExtension);

        [OperationContract]
        void DeleteFile(string path);

        [OperationContract]
        void DeleteDirectory(string path, bool bRecursive);

        [OperationContract]
        void CreateDirectory(string path);
		
		/// <summary>
		/// SaveFileJSON, SaveFileText and SaveFilePNG take their content as a string, while
		/// SaveFileWFV and SaveFile take raw bytes, so pick the method whose parameter type matches
		/// the payload.
		/// </summary>
		[OperationContract]
		void SaveFileJSON(string filePath, string content);
		
		[OperationContract]
		void SaveFileWFV(string filePath, Byte[] content);
		
		[OperationContract]
		void SaveFileText( string filePath, string content );

        [OperationContract]
        void SaveFilePNG( string filePath, string content );

        [OperationContract]
        void SaveFile( string filePath, Byte[] content );

        /// <summary>
        /// return all files in a folder
        /// </summary>
        [OperationContract]
        ZalviRoFile[] GetFolderContent (string path, String extension);
		
		/// <param name="user">the user </param>
		[OperationContract]
		string[] GetUserFMTFiles(string user);
    }
}
