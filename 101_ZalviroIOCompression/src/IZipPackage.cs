using System.IO.Packaging;
using System.Runtime.InteropServices;

namespace Zalviro.IO.Compression
{
    /// <summary>
    /// Zip package interface
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IZipPackage
    {
        /// <summary>
        ///  Initializes and opens an zip package
        /// </summary>
        /// <param name="filePath">The file name. A path cannot be a URI</param>
        /// <param name="bOverwrite">Flag to overwrite an existing file name. If the file overwrite is True then only
        /// a new file is created and the existing is overwritten</param>
        [System.Runtime.InteropServices.ComVisible(true)]
        void Create(string filePath, bool bOverwrite);

        /// <summary>
        /// Creates a Zip Package Part comprising of a file from a file name.  The name of the file is used
        /// as the new part name in the Zip package
        /// </summary>
        /// <param name="partName">The part name for the file </param>
        /// <param name="contentType">A string indicating the content type of the zip part.
        /// This can be easily extended to have the contnent type indicated by the filetype</param>
        /// <param name="filePath">The file to add as a part to the Zip Package</param>
        [System.Runtime.InteropServices.ComVisible(true)]
        void CreatePart(string partName, string contentType, string filePath);

        /// <summary>
        /// Closes the zip packge and releases all needed resources
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        void Close();
    }
}
