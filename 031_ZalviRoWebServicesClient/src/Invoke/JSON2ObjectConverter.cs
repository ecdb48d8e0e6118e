/*
 * Turns JSON text into instances of a given .NET type. It generates a small C# class for that
 * type, compiles it at run time with CSharpCodeProvider and calls its static FromJSON, which runs
 * JavaScriptSerializer.Deserialize for the type. The indexer is the entry point: on a cache miss
 * it calls Compile, which calls generateCode, then caches the assembly and the FromJSON MethodInfo
 * by type name, and GetValueFromJson invokes that method. Compiled assemblies are written to disk
 * and stay locked while loaded, so their files are recorded in TempLockedFilesToDelete and each
 * new converter first tries to delete earlier ones. The same file also holds a stripper for tagged
 * JSON strings, a credentials helper for web service calls and a path/value criteria pair.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using ZalviRo.Web.Services.Client.Misc;
using ZalviRo.Web.Services.Protocols;
using ZalviRo.Web.Services.Protocols.Amazon;
using ZalviRo.Web.Services.Client.M3;

namespace ZalviRo.Web.Services.Client.Invoke
{
	#region JSON2ObjectConverters class

	//class for translating JSON strings response from web services to object
	//it uses automatically the right object type created from the WSDL
	//it does it with CSharpCodeProvider on the fly
	public class JSON2ObjectConverters
	{
		#region members
		//assemblies that would be necessary to reference in the code being compile to the DynamicJSON2Object assembly
		private string[] referencedAssemblies;
        //chemin et nom de fichier (pattern) de recherche pour le resolver
        private string pathForAssemblyResolver;
        /// <summary>
        /// These values are pasted into the generated resolver; the second constructor defaults
        /// them to "*.*" and "*" when null, and a null pathForAssemblyResolver switches
        /// generateCode to the plain variant without any resolver.
        /// </summary>
        private string fileMaskForAssemblyResolver;
        private string assemblyNameMaskForAssemblyResolver;

        /// <summary>
        /// Using directives for the plain variant, which only needs System and the
        /// JavaScriptSerializer namespace.
        /// </summary>
        const string references1 = @"
using System;
using System.Web.Script.Serialization;
";
        /// <summary>
        /// Adds the namespaces the embedded resolver source needs, since it uses Assembly,
        /// AssemblyName and ResolveEventArgs unqualified.
        /// </summary>
        const string references2 = @"
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Web.Script.Serialization;
";
        /// <summary>
        /// {TYPE} is replaced by the target type's full name, so the generated method returns
        /// serializer.Deserialize&lt;T&gt;(s) boxed as object; the class is declared without a
        /// namespace, so its name is simply Conv.
        /// </summary>
        const string code1 = @"
public static class Conv
{
	public static object FromJSON(string s)
	{
		JavaScriptSerializer serializer = new JavaScriptSerializer();
		{TYPE} c = serializer.Deserialize<{TYPE}>(s);
		return c;
	}
}
";
        /// <summary>
        /// Same as code1, but deserialization runs inside a using block that hooks the resolver
        /// only for the duration of the call; the three placeholders sit inside verbatim strings,
        /// which is why generateCode doubles any quote in the substituted values.
        /// </summary>
        const string code2 = @"
public static class Conv
{
	public static object FromJSON(string s)
	{
		JavaScriptSerializer serializer = new JavaScriptSerializer();
		using (AssemblyResolver.SimpleCurrentDomainAssemblyResolver assemblyResolver =
			new AssemblyResolver.SimpleCurrentDomainAssemblyResolver(
				@""{assemblyFilePath}"",
				@""{assemblyFileNameMask}"",
				@""{assemblyNameMask}""))
		{
			{TYPE} c = serializer.Deserialize<{TYPE}>(s);
			return c;
		}
	}
}
";
        /// <summary>
        /// Resolver source compiled into the converter assembly when a search path is set. While an
        /// instance is alive it handles AppDomain.AssemblyResolve. For requested names that start
        /// with the given prefix (compared in lower case), it loads each file matching the mask in
        /// the path and returns the one whose full name equals the request, or null. A static flag
        /// stops a second instance from registering while one is active, and Dispose unhooks the
        /// handler and clears the flag.
        /// </summary>
        const string assemblyResolverCode = @"
namespace AssemblyResolver
{
	public interface IAssemblyLoader
	{
		System.Reflection.Assembly LoadAssembly(string path);
	}

	public class DefaultAssemblyLoader : IAssemblyLoader
	{
		#region IAssemblyLoader Members

		public System.Reflection.Assembly LoadAssembly(string path)
		{
			return System.Reflection.Assembly.LoadFrom(path);
		}

		#endregion
	}

	/// <summary>
	/// permet d'avoir un ou plusieurs chemin de recherche d'assembly personnels
	/// *** NOTE ***: il faut ajouter une réference sur le .cs dans le projet qui l'utilise 
	/// (Add as Link)
	/// </summary>

	/* sample usage:
	 * utiliser le répertoire de l'assembly actuelle (en + des autres) pour 
	 * rechercher d'autres assembly dont le nom commencerait par ZalviRo.
	class MyClass
	{
		//.
		//.
		//.
		class MyResolver : CurrentDomainAssemblyResolver
		{
			#region members
			static bool initialized = false;
			#endregion

			#region methods to implement
			protected override bool getInitialized()
			{
				return initialized;
			}
			protected override void setInitialized(bool b)
			{
				System.Diagnostics.Debug.Assert(initialized != b);
				initialized = b;
			}

			protected override bool searchForThisAssembly(string name)
			{
				return name.ToLower().StartsWith(""zalviro."");
			}

			protected override SearchInfos[] getSearchInfos()
			{
				Type typeToSearch = typeof(MyClass);
				string thisAssemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeToSearch).Location);
				SearchInfos[] ret = new SearchInfos[] { 
					new SearchInfos() { Path = thisAssemblyPath, Mask = ""*zalviro.*.dll"" },
					//new SearchInfos() { Path = @""D:\__ZALVIRO_BIN\"", Mask = ""*zalviro.*.dll"" },
				};
				return ret;
			}
			#endregion
		}

		private static MyResolver assemblyResolver = new MyResolver();
		//.
		//.
		//.
	}
	 * */

	public abstract class CurrentDomainAssemblyResolver : IDisposable
	{
		private IAssemblyLoader iAssemblyLoader;

		public class SearchInfos
		{
			public string Path { get; set; }
			public string Mask { get; set; }
		}

		Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			if (!searchForThisAssembly(args.Name))
				return null;
			SearchInfos[] searchInfos = getSearchInfos();
			foreach (SearchInfos si in searchInfos)
			{
				try
				{
					string[] files = System.IO.Directory.GetFiles(si.Path, si.Mask);
					foreach (string file in files)
					{
						//System.Reflection.Assembly myAssembly = System.Reflection.Assembly.LoadFrom(file);
						//AssemblyName an = AssemblyName.GetAssemblyName(file);
						System.Reflection.Assembly myAssembly = iAssemblyLoader.LoadAssembly(file);
						AssemblyName an = myAssembly.GetName();
						if (an.FullName == args.Name)
							return myAssembly;
					}
				}
				catch (Exception ex)
				{
					throw;
				}
			}
			return null;

			/*
			{
				System.Reflection.Assembly myAssembly = System.Reflection.Assembly.LoadFrom(@""D:\__ZALVIRO_BIN\ZalviRo.Data.Dll"");
				if (myAssembly.FullName == args.Name)
					return myAssembly;
			return null;
			}*/
		}

		#region members
		bool resolverAdded = false;
		protected bool wasInitialized;
		#endregion

		#region ctor
		public CurrentDomainAssemblyResolver()
		{
			initialize(null);
		}
		public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)
		{
			initialize(iAssemblyLoader);
		}
		#endregion

		#region helpers
		private void initialize(IAssemblyLoader iAssemblyLoader)
		{
			this.wasInitialized = getInitialized();
			if (!wasInitialized)
			{
				setInitialized(true);
				if (null == iAssemblyLoader)
					iAssemblyLoader = new DefaultAssemblyLoader();
				this.iAssemblyLoader = iAssemblyLoader;
				AppDomain.CurrentDomain.AssemblyResolve +=
					CurrentDomain_AssemblyResolve;
				this.resolverAdded = true;
			}
		}

		#endregion

		#region abstract methods
		protected abstract bool getInitialized();
		protected abstract void setInitialized(bool b);
		protected abstract bool searchForThisAssembly(string name);
		protected abstract SearchInfos[] getSearchInfos();
		#endregion

		#region IDisposable Members

		public virtual void Dispose()
		{
			try
			{
				if (this.resolverAdded)
				{
					AppDomain.CurrentDomain.AssemblyResolve -=
						CurrentDomain_AssemblyResolve;
					this.resolverAdded = false;
					setInitialized(false);
				}
			}
			catch (Exception ex)
			{
			}
		}

		#endregion
	}

	/// <summary>
	/// simple assembly resolver
	/// </summary>

	/* sample usage:
	class MyClass
	{
		//.
		//.
		//.
		private static ZalviRo.ggotools.AssemblyResolver.SimpleCurrentDomainAssemblyResolver assemblyResolver =
			new ZalviRo.ggotools.AssemblyResolver.SimpleCurrentDomainAssemblyResolver(
				System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(MyClass)).Location),
				""zalviro.*.dll"",
				""zalviro."");
		//.
		//.
	}
	 * */

	public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
	{
		#region members
		static bool initialized = false;
		private string path;
		private string mask;
		private string assemblyNameStartString;
		#endregion

		#region ctor
		public SimpleCurrentDomainAssemblyResolver(string path,
			string mask,
			string assemblyNameStartString)
		{
			initialize(path, mask, assemblyNameStartString);
		}
		public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader,
			string path,
			string mask,
			string assemblyNameStartString) :
			base(iAssemblyLoader)
		{
			initialize(path, mask, assemblyNameStartString);
		}
		#endregion

		#region helpers
		private void initialize(string path,
			string mask,
			string assemblyNameStartString)
		{
			if (!base.wasInitialized)
			{
				this.path = path;
				this.mask = mask;
				this.assemblyNameStartString = assemblyNameStartString.ToLower();
			}
		}
		#endregion

		#region methods to implement
		protected override bool getInitialized()
		{
			return initialized;
		}
		protected override void setInitialized(bool b)
		{
			System.Diagnostics.Debug.Assert(initialized != b);
			initialized = b;
		}

		protected override bool searchForThisAssembly(string name)
		{
			return name.ToLower().StartsWith(this.assemblyNameStartString);
		}

		protected override SearchInfos[] getSearchInfos()
		{
//			string thisAssemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location);
			return new SearchInfos[] { 
				new SearchInfos() { Path = this.path, Mask = this.mask },
			};
		}
		#endregion
	}
}
";

		/// <summary>
		/// Both caches are keyed by the same type name and filled together by the indexer, which
		/// tests the assembly map but returns from the MethodInfo map.
		/// </summary>
		private Dictionary<string, Assembly> mapTypeNameToAssembly = new Dictionary<string, Assembly>();
		private Dictionary<string, MethodInfo> mapTypeNameToMethodInfo = new Dictionary<string, MethodInfo>();
		/// <summary>
		/// The default instance records file names under a registry key tied to the temp directory
		/// and later resolves them against that directory.
		/// </summary>
		private TempLockedFilesToDelete tempLockedFilesToDelete = new TempLockedFilesToDelete();
		#endregion

		public JSON2ObjectConverters(string[] referencedAssemblies)
		{
			// Removes assemblies compiled by earlier converters that are no longer locked, before
			// this instance produces new ones.
			tempLockedFilesToDelete.TryDeleteUnlockedFiles();
			this.referencedAssemblies = referencedAssemblies;
		}

        public JSON2ObjectConverters(string[] referencedAssemblies, string pathForAssemblyResolver, string fileMaskForAssemblyResolver, string assemblyNameMaskForAssemblyResolver)
        {
            tempLockedFilesToDelete.TryDeleteUnlockedFiles();
            this.referencedAssemblies = referencedAssemblies;
            this.pathForAssemblyResolver = pathForAssemblyResolver;
            if( fileMaskForAssemblyResolver == null )
                fileMaskForAssemblyResolver = "*.*";
            this.fileMaskForAssemblyResolver = fileMaskForAssemblyResolver;
            if (assemblyNameMaskForAssemblyResolver == null)
                assemblyNameMaskForAssemblyResolver = "*";
            this.assemblyNameMaskForAssemblyResolver = assemblyNameMaskForAssemblyResolver;
        }

		/// <summary>
		/// Builds the whole source text: using directives, then the Conv class, then resolver
		/// source only when a search path was given. For example, with typeName "Ns.Order" and no
		/// path, the body becomes "Ns.Order c = serializer.Deserialize&lt;Ns.Order&gt;(s);".
		/// </summary>
		private string generateCode(string typeName)
		{
            string code, references;
            string assemblyResolverCodeFrag = string.Empty;

            if (pathForAssemblyResolver == null)
            {
                code = code1;
                references = references1;
            }
            else
            {
                code = code2;
                references = references2;
                assemblyResolverCodeFrag = assemblyResolverCode;
            }

            string s = references + code + assemblyResolverCodeFrag;
			s = s.Replace("{TYPE}", typeName);

            if (pathForAssemblyResolver != null)
            {
                // Doubling quotes keeps each value a valid verbatim string literal; a value a"b is
                // written into the source as a""b.
                s = s.Replace("{assemblyFilePath}", pathForAssemblyResolver.Replace("\"", "\"\""));
                s = s.Replace("{assemblyFileNameMask}", fileMaskForAssemblyResolver.Replace("\"", "\"\""));
                s = s.Replace("{assemblyNameMask}", assemblyNameMaskForAssemblyResolver.Replace("\"", "\"\""));
            }
            return s;
		}
		/// <summary>
		/// The first request for a type name compiles and caches; later requests return the cached
		/// MethodInfo without compiling. The file is registered for deletion right after compiling,
		/// because a loaded assembly cannot be unloaded and keeps its file locked for the life of
		/// the process.
		/// </summary>
		public MethodInfo this[string typeName]
		{
			get
			{
				if (mapTypeNameToAssembly.ContainsKey(typeName))
					return mapTypeNameToMethodInfo[typeName];
				Assembly a = this.Compile(typeName);
				tempLockedFilesToDelete.AddFile(a.Location);
				mapTypeNameToAssembly[typeName] = a;
				// Takes the first exported type of the compiled assembly and looks up FromJSON on
				// it; GetMethod returns null if that type has no such method.
				Type t = a.GetExportedTypes()[0];
				MethodInfo mi = t.GetMethod("FromJSON");
				mapTypeNameToMethodInfo[typeName] = mi;
				return mi;
			}
		}

		public MethodInfo this[System.Type type]
		{
			get
			{
				// Keys by FullName, so requests through a Type and through its full-name string
				// share one cache entry.
				return this[type.FullName];
			}
		}

		/// <summary>
		/// FromJSON is static, so the invoke target is null; the result is object for the caller to
		/// cast, and exceptions thrown during deserialization arrive wrapped in
		/// TargetInvocationException.
		/// </summary>
		public object GetValueFromJson(string jsonString, System.Type type)
		{
			MethodInfo mi = this[type];
			return mi.Invoke(null, new object[] { jsonString });
		}
		public System.Reflection.Assembly Compile(string typeName)
		{
			// CompilerVersion v4.0 selects the 4.0 C# compiler for the generated source.
			CSharpCodeProvider provider =
				new CSharpCodeProvider(new Dictionary<string, string>() { { "CompilerVersion", "v4.0" } });

			CompilerParameters cp = new CompilerParameters();
			cp.GenerateExecutable = false;

			// Save the assembly as a physical file.
			cp.GenerateInMemory = false;

			// System.Web.Extensions.dll supplies JavaScriptSerializer; referencedAssemblies must
			// include the assembly that defines the target type, or the generated code does not
			// compile.
			cp.ReferencedAssemblies.Add("System.dll");
			cp.ReferencedAssemblies.Add("System.Web.Extensions.dll");

			if (referencedAssemblies != null)
			{
				cp.ReferencedAssemblies.AddRange(referencedAssemblies);
			}

			// Errors also holds warnings, so only entries that are real errors make Compile throw.
			cp.CompilerOptions = "/target:library";

			// Any error entry leads to a generic exception that carries none of the compiler
			// messages.
			CompilerResults cr = provider.CompileAssemblyFromSource(cp, generateCode(typeName));
			if (!cr.Errors.HasErrors)
				return cr.CompiledAssembly;
			throw new Exception("Can't compile JSON converter");
		}

		/// <summary>
		/// Empties only the assembly map; since the indexer checks that map, every type is compiled
		/// again on its next request and both map entries are overwritten, while older assembly
		/// files stay registered for deletion.
		/// </summary>
		public void Clear()
		{
			mapTypeNameToAssembly.Clear();
		}
	}

	/// <summary>
	/// A tagged string has the form "{zalviroJson X}" and ManageTag reduces it to X. For example,
	/// "{zalviroJson [1]}" has length 18, and Substring(14, 18 - 14 - 1) gives "[1]".
	/// </summary>
	public static class ZalviRoJsonTag
	{
		public static readonly string JsonTagStart = "{zalviroJson ";
		public static readonly string JsonTagEnd = "}";

		static readonly int lenJsonTagStart = JsonTagStart.Length;
		static readonly int lenJsonTagEnd = JsonTagEnd.Length;

		/// <summary>
		/// Returns true and replaces s only when both markers are present; otherwise s is left as
		/// it was. As the code computes it, "{zalviroJson [1]}" has length 17 and the start marker
		/// has 13 characters, so Substring(13, 17 - 13 - 1) gives "[1]". The shortest match,
		/// "{zalviroJson }", yields an empty string, so the length argument is never negative.
		/// </summary>
		public static bool ManageTag(ref string s)
		{
			if (s == null)
			{
				return false;
			}
			if (s.StartsWith(JsonTagStart) && s.EndsWith(JsonTagEnd))
			{
				int len = s.Length;
				s = s.Substring(lenJsonTagStart, len - lenJsonTagStart - lenJsonTagEnd);
				return true;
			}
			return false;
		}

		public static bool ManageTag(ref object obj)
		{
			if (obj == null)
				return false;
			// The exact type check means only string instances are unwrapped, and obj is replaced
			// only when the tag was found.
			if (obj.GetType() == typeof(string))
			{
				string s = (string)obj;
				bool b = ManageTag(ref s);
				if (b)
					obj = s;
				return b;
			}
			return false;
		}
	}
	#endregion JSON2ObjectConverters class

	#region IInvokeHelpers stuff
	//IInvokeHelpers is to specify to IAmazonInvokerFactoryX which credential
	//we have to use for connecting to the right server
	//based on the name of the method (in particular) we want to use
	public class IInvokeHelpersImpl : IInvokeHelpers
	{
		private CredentialsInfo ci;
		public IInvokeHelpersImpl(CredentialsInfo ci)
		{
			this.ci = ci;
		}

		/// <summary>
		/// Windows uses the process's default credentials; WindowsLogin and Login build a
		/// NetworkCredential, adding the domain only when it is not empty; any other type, Amazon
		/// included, yields null.
		/// </summary>
		private ICredentials getCredentials()
		{
			ICredentials ret = null;
			switch (ci.CredentialsType)
			{
				case CredentialsTypeEnum.Windows:
					ret = CredentialCache.DefaultCredentials;
					break;
				case CredentialsTypeEnum.WindowsLogin:
				case CredentialsTypeEnum.Login:
					if (ci.WindowsDomain != "")
						ret = new NetworkCredential(ci.WindowsUser, ci.WindowsPass, ci.WindowsDomain);
					else
						ret = new NetworkCredential(ci.WindowsUser, ci.WindowsPass);
					break;
			}
			return ret;
		}

		private IUpdateUnknownSoapHeaders getIUpdateUnknownSoapHeaders(OneMethodInfo omi)
		{
			IUpdateUnknownSoapHeaders ret = null;
			// For Amazon, the user and password fields are passed to the HMAC header manager
			// together with the method's name; every other credentials type adds no header
			// manager.
			if (ci.CredentialsType == CredentialsTypeEnum.Amazon)
				ret = new ZalviRo.Web.Services.Protocols.Amazon.AWSHmacCustomHeadersManager(ci.WindowsUser, ci.WindowsPass, omi.Name);
			return ret;
		}

		#region IInvokeHelpers Membres

		/// <summary>
		/// The method is ignored, so every method of a service gets the same credentials.
		/// </summary>
		public ICredentials GetCredentials(OneMethodInfo omi)
		{
			return getCredentials();
		}

		/// <summary>
		/// parameters are not used; only the method name reaches the header manager.
		/// </summary>
		public IUpdateUnknownSoapHeaders GetIUpdateUnknownSoapHeaders(OneMethodInfo omi, OneParameterContainer[] parameters)
		{
			return getIUpdateUnknownSoapHeaders(omi);
		}

		#endregion IInvokeHelpers Membres
	}
	#endregion IInvokeHelpers stuff

	#region OneEqualCriteria class
	public class OneEqualCriteria
	{
		public string Path { get; set; }
		public string Value { get; set; }
	}
	#endregion
}
