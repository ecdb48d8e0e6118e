/*
 * Appends text to a log file with writers serialized by a named mutex derived from a hash of the
 * file path, so instances targeting the same file with the same prefix, and with the Global prefix
 * processes in other sessions, take turns. Each write waits, creates the directory, appends in
 * UTF-8 or ASCII and releases; LockFile and UnlockFile let a caller hold the same mutex across
 * several writes, and Dispose drops such a hold and disposes the mutex.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using ZalviRo.dordelix.Cryptography;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	public class SimpleLogFileWriter : IDisposable
	{
		// --------------------------------------------------
		private readonly string _filePath;

		private bool _unicodeEnabled;

		public bool UnicodeEnabled { get { return _unicodeEnabled; } set { _unicodeEnabled = value;} }
									 
		// --------------------------------------------------
		public SimpleLogFileWriter(string filePath, string prefixForLock= "ggo_simplelogfilewriter")
			: this(false, filePath, prefixForLock)
		{
			
		}
		public SimpleLogFileWriter(bool globallyNamedMutex, string filePath, string prefixForLock = "ggo_simplelogfilewriter")
		{
			_filePath = filePath;

			// Example: "C:/Logs/A.log" and "c:\logs\a.log" normalize to the same text and so the
			// same name; "Global\" selects the machine-wide namespace instead of the session's.
			string mutexKey = (globallyNamedMutex ? "Global\\" : "") + prefixForLock + "_" + Md5(filePath);
			var security = new MutexSecurity();
			// Full rights for the world SID let processes under other accounts open this named
			// mutex.
			security.AddAccessRule(
				new MutexAccessRule(_everyone,
					MutexRights.FullControl,
					AccessControlType.Allow));
			// http://stackoverflow.com/questions/229565/what-is-a-good-pattern-for-using-a-global-mutex-in-c
			// http://stackoverflow.com/questions/2590334/creating-a-system-mutex-on-windows-7
			// http://stackoverflow.com/questions/3080829/how-to-avoid-unauthorizedaccessexception-while-creating-global-mutex-in-vista-x
			// http://stackoverflow.com/questions/706333/how-to-create-a-global-mutex-in-net

			bool created;
			_mutex = new Mutex(false, mutexKey, out created, security);
			_unicodeEnabled = true;
		}
		~SimpleLogFileWriter()
		{
			Dispose(false);
		}

		private static readonly SecurityIdentifier _everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
		// --------------------------------------------------
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// --------------------------------------------------
		protected virtual void Dispose(bool disposing)
		{
			// Only an explicit Dispose releases a held lock; if ReleaseMutex throws
			// ApplicationException, as when this thread does not own the mutex, the flag is just
			// cleared.
			if (disposing)
			{
				try
				{
					UnlockFile();
				}
				catch (ApplicationException)
				{
					_hasLock = false;
				}
			}
			if (_mutex != null)
			{
				_mutex.Dispose();
				_mutex = null;
			}
		}

		// --------------------------------------------------
		public virtual void Write(string data)
		{
			InternalWrite(data);
		}

		// --------------------------------------------------
		public virtual void WriteLine(string data)
		{
			Write(data + System.Environment.NewLine);
		}

		// --------------------------------------------------
		public virtual void WriteLine()
		{
			Write(System.Environment.NewLine);
		}

		// --------------------------------------------------

		private Mutex _mutex;

		private bool _hasLock;

		// --------------------------------------------------
		public virtual Mutex GetMutex()
		{
			return _mutex;
		}

		// --------------------------------------------------
		// A writer that ended while holding the mutex leaves it abandoned: this thread owns it then,
		// as after a normal wait.
		private void WaitMutex()
		{
			try
			{
				_mutex.WaitOne();
			}
			catch (AbandonedMutexException)
			{
			}
		}

		// --------------------------------------------------
		public virtual void LockFile()
		{
			// The mutex is reentrant for its owner, so a Write on the locking thread waits again
			// without blocking and its release leaves the outer hold in place.
			if(_mutex != null)
				WaitMutex();
			_hasLock = true;
		}

		// --------------------------------------------------
		public virtual void UnlockFile()
		{
			if (_hasLock)
			{
				_mutex.ReleaseMutex();
				_hasLock = false;
			}
		}

		// --------------------------------------------------
		public virtual string GetFilePath()
		{
			return _filePath;
		}

		// --------------------------------------------------
		protected string Md5(string input)
		{
			// Lowercasing and turning '/' into '\' give differently spelled forms of one path the
			// same hash; each hash byte becomes two lowercase hex digits.
			input = input.ToLower().Replace('/', '\\');
			var md5 = new MD5Pure();
			byte[] bytes = Encoding.UTF8.GetBytes(input);
			byte[] hash = md5.ComputeHash(bytes);

			var sb = new StringBuilder();
			foreach (byte data in hash)
			{
				// ToString("x2")	-	lowercase x
				// ToString("X2")	-	uppercase X
				sb.Append(data.ToString("x2"));
			}
			return sb.ToString();
		}

		// --------------------------------------------------
		protected void InternalWrite(string data)
		{
			// The finally releases the mutex even when directory creation or the append throws.
			WaitMutex();
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_filePath) ?? "");
				if(this._unicodeEnabled)
					File.AppendAllText(_filePath, data, Encoding.UTF8);
				else
					File.AppendAllText(_filePath, data, Encoding.ASCII);
			}
			finally
			{
				_mutex.ReleaseMutex();
			}
		}
	}
}
