/*
 * Owns a temporary directory: the parameterless constructor creates a GUID-named folder under the
 * user's temp path, the other adopts a given path without creating it, and disposal or
 * finalization deletes the tree unless DontDeleteAtDispose is set.
 */
using System;
using System.IO;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	public class TempDirectory : IDisposable
	{
		// --------------------------------------------------
		public string TempDirectoryPath { get; private set; }

		// --------------------------------------------------
		public bool DontDeleteAtDispose { get; set; }

		// --------------------------------------------------
		public TempDirectory()
		{
			string path = Path.GetTempPath();
			string temp = Guid.NewGuid().ToString();
			TempDirectoryPath = Path.Combine(path, temp);
			Directory.CreateDirectory(TempDirectoryPath);
		}

		// --------------------------------------------------
		public TempDirectory(string tempDirectory)
		{
			TempDirectoryPath = tempDirectory;
		}

		// --------------------------------------------------
		public void DeleteTempDirectory()
		{
			// Recursive; a missing directory is skipped.
			if (Directory.Exists(TempDirectoryPath))
				Directory.Delete(TempDirectoryPath, true);
		}

		// --------------------------------------------------
		bool _disposed;
		protected virtual void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				try
				{
					// Deletion errors are swallowed and _disposed is set regardless, so a failed
					// delete is not retried; the finalizer path, disposing false, deletes too.
					if (!DontDeleteAtDispose)
						DeleteTempDirectory();
				}
				catch{}
				_disposed = true;
			}
		}

		~TempDirectory()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
 
		// --------------------------------------------------
		public override string ToString()
		{
			return this.TempDirectoryPath;
		}
	}
}
