using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using ZalviRo.Core.Strings;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	/// <summary>
	/// Only files in the specified directory or the directory tree
	/// having same attributes specified by the passed in NotifyFilter attribute,
	/// or having any attribute modified in the Last Write Date are watched.
	/// Files with attribute as Hidden or System won't generate any event.
	/// </summary>
	public class FileSystemWatchers : IFileSystemWatchers, IDisposable
	{
		// --------------------------------------------------
		readonly Dictionary<string, FileSystemWatcher>	_watchers				= new Dictionary<string, FileSystemWatcher>	(StringComparer.InvariantCultureIgnoreCase);

		// --------------------------------------------------
		NotifyFilters									_notifyFilter			= NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
		/// <summary>
		/// Tracks the state wanted for every watcher, so a watcher created later can copy it.
		/// </summary>
		bool											_enableRaisingEvents	= false;
		/// <summary>
		/// Holds lower-cased paths; lookups lower-case the path first, so exclusion ignores case.
		/// </summary>
		HashSet<string>									_excludedPaths			= null;

		// --------------------------------------------------
		public NotifyFilters NotifyFilter
		{
			get { return _notifyFilter; }
			set
			{
				// The new filter goes to the stored field as well, so watchers created after a
				// rename pick it up.
				_notifyFilter = value;
				foreach (FileSystemWatcher w in _watchers.Values)
					w.NotifyFilter = _notifyFilter;
			}
		}

		public bool EnableRaisingEvents
		{
			get { return _enableRaisingEvents; }
			set
			{
				// Only watchers that already exist get this value; SetupWatcher always turns
				// raising on for new ones.
				_enableRaisingEvents = value;
				foreach (FileSystemWatcher w in _watchers.Values)
					w.EnableRaisingEvents = _enableRaisingEvents;
			}
		}

		// --------------------------------------------------

		/// <summary>
		/// Creates a collection of FileSystemWatcher, for the files in the given paths.
		/// </summary>
		/// <param name="paths"></param>
		/// <param name="excludedPaths">List of paths to exclude</param>
		/// <exception cref="OutOfMemoryException">There is not enough memory available to create the component.</exception>
		public FileSystemWatchers(IEnumerable<string> paths, string[] excludedPaths = null)
		{
			// Must run before any watcher is created, because CreateWatcher checks the exclusion
			// set.
			_excludedPaths = BuildHashSet(excludedPaths);
			foreach (string path in paths)
				CreateWatcher(path);
		}

		// --------------------------------------------------
		public IList<string> GetWatchedDirectories()
		{
			return _watchers.Keys.ToList();
		}
		// --------------------------------------------------
		private static HashSet<string> BuildHashSet(string[] excludedPaths)
		{
			HashSet<string> excludedSet;
			if (excludedPaths == null)
				excludedSet = new HashSet<string>();
			else
				excludedSet = new HashSet<string>(excludedPaths.Select(data => data.ToLowerInvariant()).Distinct());
			return excludedSet;
		}

		// --------------------------------------------------
		private static IList<string> GetDirsToWatch(string path, bool recursive)
		{
			List<string> dirs;

			if (recursive)
				dirs = Directory.GetDirectories(path, "*.*", SearchOption.AllDirectories).ToList();                
			else
				dirs = new List<string>();
			// The root goes first so it is watched even when recursion is off or it has no
			// subfolders.
			dirs.Insert(0, path);
			return dirs;
		}

		// --------------------------------------------------
		/// <summary>
		/// Creates a collection of FileSystemWatcher, for the files in the given path.
		/// </summary>
		/// <param name="path">The path to watch.</param>
		/// <param name="recursive">Specifies if the sub-directories should be recursively evaluated and watched for changes.</param>
		/// <param name="excludedPaths"></param>
		/// <exception cref="OutOfMemoryException">There is not enough memory available to create the component.</exception>
		// internal using in client-apps
		public FileSystemWatchers(string path, bool recursive, string[] excludedPaths = null)
			: this(GetDirsToWatch(path, recursive), excludedPaths)
		{
		}

		// --------------------------------------------------
		private void SetupWatcher(FileSystemWatcher watcher)
		{
			watcher.NotifyFilter	= _notifyFilter;
			watcher.Changed			+= watcher_OnChanged;
			watcher.Created			+= watcher_OnCreated;
			watcher.Deleted			+= watcher_OnDeleted;
			watcher.Renamed			+= watcher_OnRenamed;
			watcher.Error			+= watcher_OnError;

			// Keyed by Path in a case-insensitive map, so a second watcher on the same folder
			// replaces the entry.
			_watchers[watcher.Path] = watcher;

			// Turned on only after the handlers are wired, so no early event is lost.
			watcher.EnableRaisingEvents = true;
		}

		// --------------------------------------------------
		private void GotoRoot(string path)
		{
			// Moves the process working directory to the drive root so it does not hold the
			// watched folder open.
			Directory.SetCurrentDirectory(new DirectoryInfo(path).Root.FullName);
		}

		// --------------------------------------------------
		/// <summary>
		/// Starts re-watching for changes by a path that points at a different directory.
		/// </summary>
		/// <param name="path">The path to watch.</param>
		// internal using in client-apps
		private FileSystemWatcher CreateWatcher(string path)
		{
			// Drops any watcher already on this path so two watchers never fire for one folder.
			RemoveWatcher(path);

			// An excluded path gets no watcher, and null comes back to the caller.
			if (_excludedPaths.Contains(path.ToLowerInvariant()))
				return null;

			var watcher	= new FileSystemWatcher(path);
			SetupWatcher(watcher);

			// default does not allow rename folder if visualstudio has project opened in this folder
			GotoRoot(path);

			return watcher;
		}

		// --------------------------------------------------

		private void RemoveWatcher(string path)
		{
			FileSystemWatcher val;
			// Disposes before removing, so the native handle is released even when the entry is
			// replaced.
			if (_watchers.TryGetValue(path, out val))
				val.Dispose();

			_watchers.Remove(path);
		}

		// --------------------------------------------------
		private FileSystemWatcher ChangeWatcher(string oldPath, string newPath)
		{
			RemoveWatcher(oldPath);

			FileSystemWatcher watcher = CreateWatcher(newPath);

			return watcher;
		}

		// --------------------------------------------------
		void watcher_OnError(object sender, ErrorEventArgs e)
		{
			if (Error != null)
				Error(sender, e);
		}
		// --------------------------------------------------
		void watcher_OnChanged(object sender, FileSystemEventArgs e)
		{
			// Only the exact changed path is checked, so files inside an excluded folder still
			// raise events.
			if (_excludedPaths.Contains(e.FullPath.ToLowerInvariant()))
				return;

			if (Changed != null)
				Changed(sender, e);
		}

		// --------------------------------------------------
		private void watcher_OnCreated(object sender, FileSystemEventArgs e)
		{
			if (_excludedPaths.Contains(e.FullPath.ToLowerInvariant()))
				return;

			if (Created != null)
				Created(sender, e);
		}

		// --------------------------------------------------
		private void watcher_OnDeleted(object sender, FileSystemEventArgs e)
		{
			if (_excludedPaths.Contains(e.FullPath.ToLowerInvariant()))
				return;

			if (Deleted != null)
				Deleted(sender, e);
		}

		// --------------------------------------------------
		void watcher_OnRenamed(object sender, RenamedEventArgs e)
		{
			// Only a renamed folder needs re-watching; a file rename is just passed on.
			if (Directory.Exists(e.FullPath))
			{
				string oldDir			= e.OldFullPath.ToLowerInvariant();
				// Gathers watchers on subfolders under the old path before any are removed,
				// because the map changes below.
				List<string> watchers	= _watchers.Keys.Where(data => data.ToLowerInvariant().Like(e.OldFullPath + "\\*") || data.ToLowerInvariant().Like(e.OldFullPath + "/*")).ToList();

				// I guess the automatic update of Path does not work, thus remove and add is neccesary
				RemoveWatcher(e.OldFullPath);
				// The folder gets a fresh watcher on its new path; the old watcher still holds the
				// old one.
				CreateWatcher(e.FullPath);

				foreach (var oldWatcher in watchers)
				{
					RemoveWatcher(oldWatcher);

					// Maps each child path onto the new parent, e.g. c:\a\b\c becomes c:\x\b\c
					// after a renames to x.
					string newName = oldWatcher.Replace(oldDir, e.FullPath, StringComparison.InvariantCultureIgnoreCase);

					CreateWatcher(newName);
				}
			}

			// Renamed is raised for files and folders alike, after the watchers are rebuilt.
			if (Renamed != null)
				Renamed(sender, e);
		}

		// --------------------------------------------------
		#region IFileSystemWatcher Members

		/// <summary>
		/// Monitors an entire directory and subdirectory for changed files and directories.
		/// </summary>
		public event FileSystemEventHandler Changed;

		/// <summary>
		/// Monitors an entire directory and subdirectory for created files and directories.
		/// </summary>
		[IODescription("FSW_Created")]
		public event FileSystemEventHandler Created;

		/// <summary>
		/// Monitors an entire directory and subdirectory for deleted files and directories.
		/// </summary>
		[IODescription("FSW_Deleted")]
		public event FileSystemEventHandler Deleted;

		/// <summary>
		/// Monitors an entire directory and subdirectory for internal buffer overflows.
		/// </summary>
		[Browsable(false)]
		public event System.IO.ErrorEventHandler Error;

		/// <summary>
		/// Monitors an entire directory and subdirectory for renaming files and directories.
		/// </summary>
		[IODescription("FSW_Renamed")]
		public event System.IO.RenamedEventHandler Renamed;

		#endregion

		// --------------------------------------------------
        private bool _disposed = false;
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
			{
			    // Watchers are only disposed on an explicit Dispose; the finalizer path leaves
			    // them to their own finalizers.
			    foreach (FileSystemWatcher fsw in _watchers.Values)
					fsw.Dispose();
			    _watchers.Clear();
			}
			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
