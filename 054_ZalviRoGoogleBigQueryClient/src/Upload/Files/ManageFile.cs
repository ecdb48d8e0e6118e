/*
 * Carries out what happens to a source file once its upload ends: deleting it, renaming it with a
 * timestamp, or moving it into an Archive or Error subdirectory beside it. An operation that
 * throws leaves a marker file, named after the source plus a suffix, that holds the path, the time
 * and the exception. GetFileManagementMode reads those markers back so a later pass can redo the
 * pending step. AfterSuccessfulUpload applies the mode given at construction through
 * PerformRequiredOperation, which also clears markers once a step succeeds.
 */
using ZalviRo.Google.BigQuery.Client.InfraStructure;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace ZalviRo.Google.BigQuery.Client.Upload.Files
{
    public class ManageFile : IManageFile
    {
        /// <summary>
        /// Operation chosen at construction and applied to every file passed to
        /// AfterSuccessfulUpload.
        /// </summary>
        AfterUploadMode mode;

        public ManageFile(AfterUploadMode mode)
        {
            this.mode = mode;
        }

        public void AfterSuccessfulUpload(string filePath, UploadState state)
        {
            PerformRequiredOperation(filePath, mode, state);
        }

        public static readonly string ToDeleteExtensionMarker = ".TO_DELETE";
        public static readonly string ToRenameExtensionMarker = ".TO_RENAME";
        public static readonly string ToMoveExtensionMarker = ".TO_MOVE";
        public static readonly string ToMoveExtensionInErrorMarker = ".TO_MOVE_ERR";
        public static readonly string ArchiveSubDirectory = "Archive";
        public static readonly string ErrorSubDirectory = "Error";

        /// <summary>
        /// Markers are checked in a fixed order, so when several exist Delete wins over Rename,
        /// Rename over Move, and Move over MoveError; with none the result is Default.
        /// </summary>
        internal static AfterUploadMode GetFileManagementMode(string filePath)
        {
            if (File.Exists(filePath + ToDeleteExtensionMarker))
            {
                return AfterUploadMode.Delete;
            }
            if (File.Exists(filePath + ToRenameExtensionMarker))
            {
                return AfterUploadMode.Rename;
            }
            if (File.Exists(filePath + ToMoveExtensionMarker))
            {
                return AfterUploadMode.Move;
            }
            if (File.Exists(filePath + ToMoveExtensionInErrorMarker))
            {
                return AfterUploadMode.MoveError;
            }
            return AfterUploadMode.Default;
        }

        internal static bool FileWasUploadedOrHadErrorsAndShouldBeMovedOrDeleted(string filePath)
        {
                return AfterUploadMode.Default != GetFileManagementMode(filePath);
        }

        internal static void PerformRequiredOperation(string filePath, AfterUploadMode mode, UploadState state)
        {
            bool success = false;

            // Only a finished or already-performed upload runs the configured mode, and Default
            // matches no case, leaving success false. Every other state moves the file into the
            // Error subdirectory.
            if (state == UploadState.UploadFinished || state == UploadState.UploadAlreadyPerformed)
            {
                switch (mode)
                {
                    case AfterUploadMode.Delete:
                        success = DeleteFile(filePath);
                        break;
                    case AfterUploadMode.Rename:
                        success = renameFile(filePath);
                        break;
                    case AfterUploadMode.Move:
                        success = moveFile(filePath);
                        break;
                    case AfterUploadMode.MoveError:
                        success = moveFile(filePath, false);
                        break;
                }
            }
            else
            {
                success = moveFile(filePath, false);
            }

            // After a successful step the Delete, Rename and Move markers are removed one by one;
            // each deletion has its own try, so a failure on one does not skip the rest.
            if (success)
            {
                try
                {
                    File.Delete(filePath + ToDeleteExtensionMarker);
                }
                catch (Exception )
                {
                }
                try
                {
                    File.Delete(filePath + ToRenameExtensionMarker);
                }
                catch (Exception )
                {
                }
                try
                {
                    File.Delete(filePath + ToMoveExtensionMarker);
                }
                catch (Exception )
                {
                }
            }
        }

        internal static void CreateMarkerFile(string filePath, string extension, Exception ex)
        {
            // StreamWriter replaces any earlier marker with the same suffix. The file gets four
            // lines: source path, local timestamp in yyyy_MM_dd_HH_mm_ss form, exception type and
            // exception message.
            using (var sw = new StreamWriter(filePath + extension))
            {
                var dt = DateTime.Now;
                string date = dt.Year.ToString("0000") + "_" + dt.Month.ToString("00") + "_" + dt.Day.ToString("00")
                    + "_" + dt.Hour.ToString("00") + "_" + dt.Minute.ToString("00") + "_" + dt.Second.ToString("00");
                sw.WriteLine(filePath);
                sw.WriteLine(date);
                sw.WriteLine(ex.GetType().ToString());
                sw.WriteLine(ex.Message);
            }
        }

        internal static bool DeleteFile(string filePath)
        {
            bool success = false;

            try
            {
                // A file that is already gone counts as deleted, so a retry after an earlier pass
                // still reports success.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                success = true;
            }
            catch (Exception ex)
            {
                CreateMarkerFile(filePath, ToDeleteExtensionMarker, ex);
            }

            return success;
        }

        /// <summary>
        /// Inserts the local timestamp between name and extension and keeps the directory. For
        /// in\data.csv the result is in\data.STAMP.csv, with STAMP in yyyy_MM_dd_HH_mm_ss form.
        /// Only the last extension is split off, so data.csv.uploaded becomes
        /// data.csv.STAMP.uploaded.
        /// </summary>
        private static string modifyNameAccordingToCurrentDate(string filePath)
        {
            var dt = DateTime.Now;
            string date = dt.Year.ToString("0000") + "_" + dt.Month.ToString("00") + "_" + dt.Day.ToString("00")
                + "_" + dt.Hour.ToString("00") + "_" + dt.Minute.ToString("00") + "_" + dt.Second.ToString("00");
            string directory = Path.GetDirectoryName(filePath);
            string name = Path.GetFileNameWithoutExtension(filePath);
            string ext = Path.GetExtension(filePath);
            string destPath = Path.Combine(directory, name) + "." + date + ext;
            return destPath;
        }

        internal static bool renameFile(string filePath)
        {
            bool success = false;

            try
            {
                if (File.Exists(filePath))
                {
                    // The .uploaded suffix is added before stamping, so the stamp lands before it
                    // and the original extension stays inside the name.
                    string destPath = filePath + ".uploaded";

                    destPath = modifyNameAccordingToCurrentDate(destPath);

                    File.Move(filePath, destPath);
                }
                success = true;
            }
            catch (Exception ex)
            {
                CreateMarkerFile(filePath, ToRenameExtensionMarker, ex);
            }

            return success;
        }

        /// <summary>
        /// successfulUpload picks Archive or Error under the file's own directory; CreateDirectory
        /// does nothing when that directory already exists.
        /// </summary>
        internal static bool moveFile(string filePath, bool successfulUpload=true)
        {
            bool success = false;

            try
            {
                if (File.Exists(filePath))
                {
                    string directory = Path.GetDirectoryName(filePath);
                    if (successfulUpload)
                    {
                        directory = Path.Combine(directory, ArchiveSubDirectory);
                    } else
                    {
                        directory = Path.Combine(directory, ErrorSubDirectory);
                    }
                    Directory.CreateDirectory(directory);
                    string fileName = Path.GetFileName(filePath);
                    string destPath = Path.Combine(directory, fileName);

                    destPath = modifyNameAccordingToCurrentDate(destPath);

                    // File.Move throws if the stamped target exists, as when two same-named files
                    // are handled within one second; that goes to the catch like any other
                    // failure.
                    File.Move(filePath, destPath);
                }
                success = true;
            }
            catch (Exception ex)
            {
                CreateMarkerFile(filePath, ToMoveExtensionMarker, ex);
            }

            return success;
        }
    }
}
