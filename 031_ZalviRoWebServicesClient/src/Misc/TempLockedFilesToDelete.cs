/*
 * Keeps a registry list of files in one directory that could not be deleted yet, so a later run
 * can remove them. Each directory gets its own key, named from an MD5 of its path; the key's
 * default value stores the path, and every recorded file is a value name with empty data.
 * TryDeleteUnlockedFiles walks the names, deletes each file and its entry, and keeps the entries
 * whose deletion throws for the next attempt.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Text;
using System.Security.Cryptography;

namespace ZalviRo.Web.Services.Client.Misc
{
	class TempLockedFilesToDelete : IDisposable
	{
		private RegistryKey regKey;
		private string filesPath;

		private string buildRegistrySubKey()
		{
			MD5 md5 = MD5.Create();
			byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(filesPath));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// X2 gives two uppercase hex digits per byte (for example 10 becomes "0A"), so the
				// 16-byte hash becomes a 32-character key name.
				sb.Append(hash[i].ToString("X2"));
			}
			return sb.ToString();
		}

		private void open(string filesPath, RegistryKey root, string registryPath)
		{
			this.filesPath = filesPath;
			string fullPath = Path.Combine(registryPath, buildRegistrySubKey());
			regKey = root.CreateSubKey(fullPath);
			regKey.SetValue(null, filesPath);	//a bit hazardous to set the default value
		}
		public TempLockedFilesToDelete(string filesPath, RegistryKey root, string registryPath)
		{
			open(filesPath, root, registryPath);
        }
		public TempLockedFilesToDelete(string filesPath, string registryPath)
		{
			open(filesPath, Registry.CurrentUser, registryPath);
		}
		public TempLockedFilesToDelete(string filesPath)
		{
			open(filesPath, Registry.CurrentUser, @"SOFTWARE\DataSet\ZalviRo\TempLockedFilesToDelete");
		}
		public TempLockedFilesToDelete()
		{
			string filesPath = Path.GetTempPath();
			open(filesPath, Registry.CurrentUser, @"SOFTWARE\DataSet\ZalviRo\TempLockedFilesToDelete");
		}

		public void AddFile(string filePath)
		{
			lock (this)
			{
				string fileName = Path.GetFileName(filePath);
				regKey.SetValue(fileName, "");
			}
		}

		public void TryDeleteUnlockedFiles()
		{
			lock (this)
			{
				string[] valueNames = regKey.GetValueNames();
				foreach (string vn in valueNames)
				{
					try
					{
						// Skips the empty name, which is the default value that holds the
						// directory path.
						if (vn != String.Empty)
						{
							string fileName = Path.GetFileName(vn);
							string f = Path.Combine(filesPath, fileName);
							// A locked file makes File.Delete throw, so its value survives for a
							// later try; a file that is already gone does not throw, so its entry
							// is dropped.
							File.Delete(f);
							regKey.DeleteValue(vn);
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
		#region IDisposable Members

		public void Dispose()
		{
			TryDeleteUnlockedFiles();
		}

		#endregion
	}
}
