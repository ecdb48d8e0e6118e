using System;
using System.IO.Packaging;
using System.IO;

namespace Zalviro.IO.Compression
{
    // #####################
    // ###   ZipPackageX  ###
    // #####################

    /// <FriendlyName>
    /// ZipPackageX Class
    /// </FriendlyName>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C9425E4B-17DC-4F7F-A57A-16C08061ABDE")]
    public class ZipPackageX : IZipPackage
    {
        // Class Memebers
        protected Package m_ZipPackage = null;

        /// <summary>
        ///  Initializes and opens an zip package
        /// </summary>
        /// <param name="filePath">The file name. A path cannot be a URI</param>
        /// <param name="bOverwrite">Flag to overwrite an existing file name. If the file overwrite is True then only
        /// a new file is created and the existing is overwritten</param>
        public void Create(string filePath, bool bOverwrite)
        {
            // Package.Open also opens the file, which stays locked until Close.
            if (String.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");

            // FileMode.CreateNew throws IOException when the file already exists, so bOverwrite
            // false never replaces a file.
            m_ZipPackage = Package.Open(filePath, bOverwrite == true ? FileMode.Create : FileMode.CreateNew);
        }

        /// <summary>
        /// Creates a Zip Package Part comprising of a file from a file name.  The name of the file is used
        /// as the new part name in the Zip package
        /// </summary>
        /// <param name="partName">The part name for the file </param>
        /// <param name="contentType">A string indicating the content type of the zip part.
        /// This can be easily extended to have the contnent type indicated by the filetype</param>
        /// <param name="filePath">The file to add as a part to the Zip Package</param>
        public void CreatePart(string partName, string contentType, string filePath)
        {
            if (String.IsNullOrEmpty(partName))
                throw new ArgumentNullException("partName");

            if (String.IsNullOrEmpty(contentType))
                throw new ArgumentNullException("contentType");

            if (m_ZipPackage == null)
                throw new Exception("You must first call the Create() method");

            // Create part
            PackagePart packagePartImage = m_ZipPackage.CreatePart(new Uri(partName, UriKind.Relative), contentType, CompressionOption.Normal);

            // Open the file we need to store
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Copy the source file into the image part of the package
                CopyStream(fileStream, packagePartImage.GetStream());
            }
        }

        /// <summary>
        /// Closes the zip packge and releases all needed resources
        /// </summary>
        public void Close()
        {
            // Only the zip file is released here; the field keeps the closed package, so
            // CreatePart afterwards fails inside Package rather than with the check above.
            if (m_ZipPackage == null)
                throw new Exception("You must first call the Create() method");

            // Finished - close the package
            m_ZipPackage.Close();
        }

        // Helper methods
        private void CopyStream(Stream source, Stream target)
        {
            // The buffer holds 16 KB per read.
            const int bufSize = 0x4000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }
    }
}
