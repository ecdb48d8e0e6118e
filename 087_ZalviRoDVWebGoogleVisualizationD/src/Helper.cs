/*
 * Runs queries on JSON files inside one Java VM per process, which is created lazily under a lock;
 * each Helper attaches the current thread to it and wraps a QueryHelper. Callers call Parse to
 * hold a parsed query, then Execute with a file path. Execute waits for a memory reservation sized
 * by the file, reads the file and passes it to the query. JvmConfig reads an ini file, writing
 * defaults on first use, and turns memory and GC settings into JVM options. It also sets the
 * static file-size limits and the reservation delay, and these are fixed when the VM is created.
 */
using System;
using System.IO;

using System.Runtime.InteropServices;

using System.Collections.Generic;

using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Environment;

using Ini = ZalviRo.Core.Win32.Ini;
using Misc = ZalviRo.dordelix.Misc;
using EnvVars = ZalviRo.dordelix.Environment.Helper;

using Env = System.Environment;

using ZalviRo.Java.JNI;
using ZalviRo.Google.Visualization.DataSource.Query;
using ZalviRo.Google.Visualization.DataSource.Query.JNI;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Configuration;
using ZalviRo.Configuration.Common;

namespace ZalviRo.DVWeb.Google.Visualization.DataSource.Query
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.GuidAttribute("C807D159-E00E-4b0d-ADC4-8D4D94F9FD2D")]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
	public interface IHelper : IDisposable
	{
		void Parse(string tq);
		string Execute(string file);
	}

	public class Helper : IHelper
    {
		private static object lockObj = new object();
		private static JniEnv mainJniEnv = null;

		private JniEnv env;
		private QueryHelper hlp;
		private IQuery iq = null;

		/// <summary>
		/// These defaults hold only until the first VM creation, which replaces them with values
		/// from JvmConfig. Until then the delay is int.MaxValue.
		/// </summary>
		private static int maxMemInMB = 0;
		private static int maxFileSizeInMB = 512;
		private static int alwaysAllowedMaxFileSizeInMB = 17;
		private static int reserveMemoryDelayInSec = int.MaxValue;

		private static MemoryReservationManager memoryReservationManager;

        /// <summary>
        /// Building any Helper forces the shared VM into existence, which also creates
        /// memoryReservationManager. Execute depends on that having happened.
        /// </summary>
        public Helper()
		{
			env = getAppJavaEnv().AttachCurrentThread();
			hlp = new QueryHelper(env);
		}

        /// <summary>
        /// The portal's form (DataSourceRequest): binPath is the site's bin folder; the query engine's
        /// jars are found from D7VISION_PATH as for every helper.
        /// </summary>
        public Helper(string binPath) : this()
        {
        }

		/// <summary>
		/// Disposes the shared VM under the lock. The next Helper builds a new one and reloads the
		/// ini file, which resets the static limits.
		/// </summary>
		public static void DeleteMainJavaEnv()
		{
			deleteAppJavaEnv();
		}

		/// <summary>
		/// Releases the query and the QueryHelper before the thread's env, since both were created
		/// from that env. The shared VM stays alive.
		/// </summary>
		public void Dispose()
		{
			Misc.Helper.TryDispose(ref iq);
			Misc.Helper.TryDispose(ref hlp);
			Misc.Helper.TryDispose(ref env);
		}

		/// <summary>
		/// Any earlier parsed query is released before the new one replaces it. Errors are traced
		/// with their stack and rethrown with `throw;` so the original stack is kept.
		/// </summary>
		public void Parse(string tq)
		{
			try
			{
				trace("Parse [" + tq + "]");
				Misc.Helper.TryDispose(ref iq);
				iq = hlp.Parse(tq);
			}
			catch (Exception e)
			{
				trace(e.Message);
				if (e.StackTrace != null)
				{
					trace(e.StackTrace);
				}
				throw;
			}
		}

		/// <summary>
		/// Uses the configured reservation delay, 120 seconds by default once the VM exists.
		/// </summary>
		public string Execute(string file)
		{
			return Execute(file, reserveMemoryDelayInSec);
		}

		public string Execute(string file, int delayInSec)
		{
			try
			{
				long jsonFileSizeInMB = getFileSizeInMB(file);

				trace("waiting for access for " + delayInSec.ToString() + " sec for [" + file + "]");
				// The reservation is sized in whole MB (minimum 1) and is held until the using
				// block ends. This covers both reading the file and running the query.
				using (var access = memoryReservationManager.GetAccess(file, getFileSizeInMB(file), delayInSec))
				{
					trace("Execute(): got access for " + jsonFileSizeInMB.ToString() + " MB (delay was " + delayInSec.ToString() + ")");
					string json = null;
					using (var fs = new StreamReader(file))
					{
						json = fs.ReadToEnd();
					}

					int t0 = Env.TickCount;
					string result = hlp.Execute(json, iq);
					double elapsedSec = (Env.TickCount - t0) / 1000.0;

					return result;
				}
			}
			catch (Exception e)
			{
				trace(e.Message);
				if (e.StackTrace != null)
				{
					trace(e.StackTrace);
				}
				throw;
			}
		}

		/// <summary>
		/// Integer division floors twice, so 3,000,000 bytes gives 2,929 KB and then 2 MB. Anything
		/// under 1 MB is raised to 1 so no file reserves zero.
		/// </summary>
		private static int getFileSizeInMB(string file)
		{
			var fi = new FileInfo(file);
			long fileSizeInMB = fi.Length / 1024 / 1024;
			if (fileSizeInMB < 1)
			{
				fileSizeInMB = 1;
			}
			return (int)fileSizeInMB;
		}

		private void checkFileSize(string file)
		{
			int fileSizeInMB = getFileSizeInMB(file);

			// we allow small files
			if (fileSizeInMB <= alwaysAllowedMaxFileSizeInMB)
			{
				return;
			}

			if (fileSizeInMB > maxFileSizeInMB)
			{
				throw new Exception("size of [" + file + " (around " + fileSizeInMB.ToString() + " MB)] exceeds the configured limit (" + maxFileSizeInMB.ToString() + " MB)");
			}
		}

		/// <summary>
		/// Only the first caller builds the VM; later callers get the same env. The lock stops two
		/// threads from creating two VMs.
		/// </summary>
		private static JniEnv getAppJavaEnv()
		{
			lock (lockObj)
			{
				if (mainJniEnv == null)
				{
					var jvm = new JavaVM();
					var jarFiles = new List<string>();

					// The jar folder is found from D7VISION_PATH read via the registry. The main
					// jar and its library jars form the class path.
					string d7visionPath = EnvVars.GetEnvironmentVariableFromRegistry("D7VISION_PATH", true);

					string homeDir = Path.Combine(d7visionPath, @"ZalviRo/Java/bin/");

					jarFiles.Add(homeDir + @"zalviro-google-visualization-datasource-query.jar");
					var libDir = homeDir + @"lib/";
					jarFiles.Add(libDir + @"commons-lang-2.4.jar");
					jarFiles.Add(libDir + @"commons-logging-1.1.1.jar");
					jarFiles.Add(libDir + @"jackson-all-1.9.0.jar");
					jarFiles.Add(libDir + @"guava-r07.jar");
					jarFiles.Add(libDir + @"icu4j-4_0_1.jar");
					jarFiles.Add(libDir + @"visualization-datasource-1.1.1.jar");

					JvmConfig jvmConfig = new JvmConfig();

					// The options must be built first, because the max memory they settle on
					// (maxMemInMB) drives both file-size limits. Those limits also feed the
					// reservation manager.
					var options = jvmConfig.BuildOptions(out maxMemInMB);

					maxFileSizeInMB = jvmConfig.CalcMaxFileSizeInMB(maxMemInMB);
					alwaysAllowedMaxFileSizeInMB = jvmConfig.CalcAlwaysAllowedMaxFileSizeInMB(maxMemInMB);
					reserveMemoryDelayInSec = jvmConfig.ReserveMemoryDelayInSec;

					memoryReservationManager = new MemoryReservationManager(maxFileSizeInMB, alwaysAllowedMaxFileSizeInMB);

					Misc.Helper.OutputDebugString("getAppJavaEnv(): maxMemInMB=" + maxMemInMB.ToString() + "\n");
					Misc.Helper.OutputDebugString("getAppJavaEnv(): maxFileSizeInMB=" + maxFileSizeInMB.ToString() + "\n");
					Misc.Helper.OutputDebugString("getAppJavaEnv(): alwaysAllowedMaxFileSizeInMB=" + alwaysAllowedMaxFileSizeInMB.ToString() + "\n");
					Misc.Helper.OutputDebugString("getAppJavaEnv(): reserveMemoryDelayInSec=" + reserveMemoryDelayInSec.ToString() + "\n");

					mainJniEnv = jvm.CreateVM(jarFiles, options, jvmConfig.JvmSpecificVersion);
				}
				return mainJniEnv;
			}
		}

		private static void deleteAppJavaEnv()
		{
			lock (lockObj)
			{
				if (mainJniEnv != null)
				{
					mainJniEnv.Dispose();
					mainJniEnv = null;
				}
			}
		}

		private static void trace(string s)
		{
			Misc.Helper.OutputDebugString(AppDomain.GetCurrentThreadId().ToString() + ": " + s + Env.NewLine);
		}
    }

	/// <summary>
	/// Holds JVM settings with built-in defaults, loads them from the ini file at ConfigFile, and
	/// derives JVM options and JSON file-size limits from them.
	/// </summary>
	class JvmConfig
	{
		string ConfigFile;

		public readonly string JvmDefaultVersion = "1.7.0_80";

		public readonly string GeneralSection = "General";
		public readonly string ConfiguredSection = "Configured";

		public readonly string MemorySection = "Memory";

		public readonly string GCSection = "GC";

		public readonly string RawSection = "Raw";


		public readonly string JvmPathEntry = "JvmPath";
		public readonly string JvmSpecificVersionEntry = "JvmVersion";

		public readonly string MaxJsonFileSizePercentageEntry = "MaxJsonFileSizePercentage";
		public readonly string MaxJsonFileSizeEntry = "MaxJsonFileSizeInMB";

		public readonly string AlwaysAllowedMaxJsonFileSizePercentageEntry = "AlwaysAllowedMaxJsonFileSizePercentage";
		public readonly string AlwaysAllowedMaxJsonFileSizeEntry = "AlwaysAllowedMaxJsonFileSizeInMB";

		public readonly string MaxMemorySizePercentageEntry = "MaxMemorySizePercentage";
		public readonly string MaxMemorySizeInMBEntry = "MaxMemorySizeInMB";

		public readonly string MinMemorySizePercentageEntry = "MinMemorySizePercentage";
		public readonly string MinMemorySizeInMBEntry = "MinMemorySizeInMB";

		public readonly string ReserveMemoryDelayInSecEntry = "ReserveMemoryDelayInSec";

		public readonly string UseG1GCEntry = "UseG1GC";
		public readonly string GCEntry = "GC";

		public string JvmSpecificVersion { set; get; }

		public int MaxJsonFileSizePercentage { set; get; }
		public int MaxJsonFileSize { set; get; }

		public double AlwaysAllowedMaxJsonFileSizePercentage { set; get; }
		public int AlwaysAllowedMaxJsonFileSize { set; get; }

		public int MaxMemorySizePercentage  { set; get; }
		public int MaxMemorySizeInMB { set; get; }

		public int MinMemorySizePercentage { set; get; }
		public int MinMemorySizeInMB { set; get; }

		public int ReserveMemoryDelayInSec { set; get; }


		public bool UseG1GC { set; get; }

		public string GC { set; get; }

		public JvmConfig() : this(true)
		{
		}

		/// <summary>
		/// With autoLoad false, only the defaults in this constructor apply. LoadConfig is then
		/// never called.
		/// </summary>
		public JvmConfig(bool autoLoad)
		{
			ConfigFile = new ZalviRo.Configuration.Common.Settings().GetProperty(Configuration.Settings.JavaVMConfigIniNameSpace);

			JvmSpecificVersion = JvmDefaultVersion;
			MaxJsonFileSizePercentage = 8;
			MaxJsonFileSize = 0;
			AlwaysAllowedMaxJsonFileSizePercentage = 0.1;
			AlwaysAllowedMaxJsonFileSize = 0;
			MaxMemorySizePercentage = 25; // we need to handle concurrent requests as well so, we 25% but not 12.5% by default
			MaxMemorySizeInMB = 0;
			MinMemorySizePercentage = 0;
			MinMemorySizeInMB = 0;
			ReserveMemoryDelayInSec = 120; // the max time we wait for availability of memory to process JSON

			UseG1GC = true;

			if (autoLoad)
            {
				LoadConfig();
            }
		}

		/// <summary>
		/// Writes every current value to the ini file. The Configured flag goes last, marking the
		/// file as initialized so later loads skip this.
		/// </summary>
		void writeNew(Ini ini)
		{
			using (new SetResetCultureInfo())
			{
				ini.WriteProfileInt(MemorySection, MaxJsonFileSizePercentageEntry, MaxJsonFileSizePercentage, ConfigFile);
				ini.WriteProfileInt(MemorySection, MaxJsonFileSizeEntry, MaxJsonFileSize, ConfigFile);

				// The double is written with ToString inside the same SetResetCultureInfo scope
				// that LoadConfig parses it in. Writing and parsing therefore share one culture's
				// formatting.
				ini.WriteProfileString(MemorySection, AlwaysAllowedMaxJsonFileSizePercentageEntry, AlwaysAllowedMaxJsonFileSizePercentage.ToString(), ConfigFile);
				ini.WriteProfileInt(MemorySection, AlwaysAllowedMaxJsonFileSizeEntry, AlwaysAllowedMaxJsonFileSize, ConfigFile);

				ini.WriteProfileInt(MemorySection, MaxMemorySizePercentageEntry, MaxMemorySizePercentage, ConfigFile);
				ini.WriteProfileInt(MemorySection, MaxMemorySizeInMBEntry, MaxMemorySizeInMB, ConfigFile);

				ini.WriteProfileInt(MemorySection, MinMemorySizePercentageEntry, MinMemorySizePercentage, ConfigFile);
				ini.WriteProfileInt(MemorySection, MinMemorySizeInMBEntry, MinMemorySizeInMB, ConfigFile);

				ini.WriteProfileInt(MemorySection, ReserveMemoryDelayInSecEntry, ReserveMemoryDelayInSec, ConfigFile);

				ini.WriteProfileInt(GCSection, UseG1GCEntry, UseG1GC, ConfigFile);

				ini.WriteProfileString(GeneralSection, JvmSpecificVersionEntry, JvmSpecificVersion, ConfigFile); // specify the entry at the end just in case if we need to fix the config

				ini.WriteProfileInt(GeneralSection, ConfiguredSection, true, ConfigFile);
			}
		}

		public void LoadConfig()
		{
			Ini ini = new Misc.Ini();

			// A missing or zero Configured flag means the file has not been set up yet. The
			// in-memory defaults are written first, and the reads below then return them.
			if (ini.GetProfileInt(GeneralSection, ConfiguredSection, 0, ConfigFile) == 0)
			{
				writeNew(ini);
			}

			using (new SetResetCultureInfo())
			{
				JvmSpecificVersion = ini.GetProfileString(GeneralSection, JvmSpecificVersionEntry, JvmDefaultVersion, ConfigFile);
				if (string.IsNullOrWhiteSpace(JvmSpecificVersion))
					JvmSpecificVersion = JvmDefaultVersion;

				MaxJsonFileSizePercentage = ini.GetProfileInt(MemorySection, MaxJsonFileSizePercentageEntry, 10, ConfigFile);
				MaxJsonFileSize = ini.GetProfileInt(MemorySection, MaxJsonFileSizeEntry, 0, ConfigFile);

				int v = ini.GetProfileInt(MemorySection, AlwaysAllowedMaxJsonFileSizeEntry, 0, ConfigFile);

				AlwaysAllowedMaxJsonFileSize = ini.GetProfileInt(MemorySection, AlwaysAllowedMaxJsonFileSizeEntry, 0, ConfigFile);
				string d = ini.GetProfileString(MemorySection, AlwaysAllowedMaxJsonFileSizePercentageEntry, "0.1", ConfigFile);
				// An unparsable percentage becomes 0. CalcSizeInMB then yields 1 MB unless an
				// explicit MB size is set.
				if (!double.TryParse(d, out var p))
				{
					p = 0;
				}
				AlwaysAllowedMaxJsonFileSizePercentage = p;

				MaxMemorySizePercentage = ini.GetProfileInt(MemorySection, MaxMemorySizePercentageEntry, 25, ConfigFile);
				MaxMemorySizeInMB = ini.GetProfileInt(MemorySection, MaxMemorySizeInMBEntry, 0, ConfigFile);

				MinMemorySizePercentage = ini.GetProfileInt(MemorySection, MinMemorySizePercentageEntry, 0, ConfigFile);
				MinMemorySizeInMB = ini.GetProfileInt(MemorySection, MinMemorySizeInMBEntry, 0, ConfigFile);

				ReserveMemoryDelayInSec = ini.GetProfileInt(MemorySection, ReserveMemoryDelayInSecEntry, 120, ConfigFile);

				GC = ini.GetProfileString(GCSection, GCEntry, "", ConfigFile).Trim();

				// A nonblank GC entry turns G1 off, so BuildOptions selects only the named
				// collector. Otherwise UseG1GC defaults to on.
				if (!string.IsNullOrWhiteSpace(GC))
				{
					UseG1GC = false;
				}
				else
				{
					UseG1GC = ini.GetProfileInt(GCSection, UseG1GCEntry, 1, ConfigFile) != 0;
				}
			}
		}

		/// <summary>
		/// An explicit MaxMemorySizeInMB wins over the percentage. The max actually defined is
		/// returned through maxmem, and the min memory settings are set against it.
		/// </summary>
		public JavaOptions BuildOptions(out int maxmem)
		{
			var options = new JavaOptions();

			Ini ini = new Misc.Ini();
			string jvmpath = ini.GetProfileString(GeneralSection, JvmPathEntry, "", ConfigFile).Trim();
			// The literal value java_home means: read that environment variable and use the client
			// jvm.dll under its bin folder. Any other value, even an empty one, is passed through
			// as the JVM path.
			if (jvmpath.Equals("java_home"))
			{
				jvmpath = Env.GetEnvironmentVariable(jvmpath);
				jvmpath = Path.Combine(jvmpath, @"bin\client\jvm.dll");
			}

			options.JvmPath = jvmpath;

			maxmem = 0;
			
			// specify min and max memory size

			if (MaxMemorySizeInMB > 0)
			{
				maxmem = options.DefineMaxMemoryInMB(MaxMemorySizeInMB);
			}
			else
			{
				maxmem = options.DefineMaxMemoryInMBByPercentage(MaxMemorySizePercentage);
			}

			// The minimum is set only when an MB size or a percentage greater than zero is
			// configured. Otherwise no minimum is defined.
			if (MinMemorySizeInMB > 0)
			{
				options.DefineMinMemoryInMB(MinMemorySizeInMB, maxmem);
			}
			else
			{
				if (MinMemorySizePercentage > 0)
				{
					options.DefineMinMemoryInMBByPercentage(MinMemorySizePercentage, maxmem);
				}
			}

			if (UseG1GC)
			{
				options.UseG1GC();
            }

			if (!string.IsNullOrWhiteSpace(GC))
			{
				options.SelectGC(GC);
			}

			return options;
		}

		public int CalcMaxFileSizeInMB(int maxmem)
		{
			return CalcSizeInMB(maxmem, MaxJsonFileSize, MaxJsonFileSizePercentage);
		}

		public int CalcAlwaysAllowedMaxFileSizeInMB(int maxmem)
		{
			return CalcSizeInMB(maxmem, AlwaysAllowedMaxJsonFileSize, AlwaysAllowedMaxJsonFileSizePercentage);
		}

		/// <summary>
		/// An explicit size greater than zero wins. Otherwise the size is a percentage of maxmem,
		/// truncated: maxmem 1024 at 8% gives 81 MB, and at 0.1% gives 1.024, which becomes 1. The
		/// result is never below 1.
		/// </summary>
		public int CalcSizeInMB(int maxmem, int maxSize, double maxSizePercentage)
		{
			int value = 0;

			if (maxSize > 0)
			{
				value = maxSize;
			}
			else
			{
				value = (int)((maxmem * maxSizePercentage) / 100.0);
			}

			if (value <= 0)
			{
				value = 1;
			}

			return value;
		}
	}
}
