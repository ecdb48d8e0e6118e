/*
 * Downloads a WSDL document together with its imported WSDL and XML schemas, and turns it into C#
 * proxy source with the framework's ServiceDescriptionImporter. It then patches the generated
 * proxy classes with extra header members and per-method attributes, compiles the result to a
 * temporary assembly, and wraps each service that has ports in a OneServiceDescriptionXO.
 * LoadServiceDescription drives the whole path, and the private static helpers act on the CodeDOM
 * namespace before any code is generated. One dictionary of seen URLs is shared across the import
 * recursion so each location is fetched once. ServicesDescriptionXO and the factory expose the
 * result to COM through interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalviRo.Web.Services;
using ZalviRo.Web.Services.Protocols;
using System.Net;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Globalization;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using ZalviRo.dordelix.IO;
using System.Xml;
using ZalviRo.dordelix.Xml;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using ZalviRo.Web.Services.Client.Misc;
using ZalviRo.Web.Services.Client.Sap;

namespace ZalviRo.Web.Services.Client {
	/// <summary>
	/// The list holds one entry per service found. The URL and the parsed description are filled in
	/// by LoadServiceDescription, which writes the private field directly on the instance it
	/// builds.
	/// </summary>
	[ComVisible(true),
	Guid("381A333E-1A2B-4cec-A2DB-1B44D35DCD7B")]

	public class ServicesDescription : List<OneServiceDescriptionXO> {
		private string	url;
		private System.Web.Services.Description.ServiceDescription	serviceDescription;
		//
		//	ctor & co.
		public ServicesDescription(string url) {
			this.url = url;
		}

		/// <summary>
		/// Emits a private field plus a public get/set property over it, tagged
		/// InvisiblePropertyAttribute. For example, propName CustomSoapUnknownHeaders with
		/// memberName customSoapUnknownHeaders yields a property that reads and assigns that field.
		/// </summary>
		private static void addPropertyToClass(CodeTypeDeclaration cls, Type type, string propName, string memberName) {
			CodeMemberField mf = new CodeMemberField(type, memberName);
			mf.Attributes = MemberAttributes.Private;
			cls.Members.Add(mf);
			CodeMemberProperty mp = new CodeMemberProperty();
			mp.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference("ZalviRo.Web.Services.Client.InvisiblePropertyAttribute")));
			mp.Attributes = MemberAttributes.Public;
			mp.Name = propName;
			mp.Type = new CodeTypeReference(type);
			CodeVariableReferenceExpression cvrex = new CodeVariableReferenceExpression(mf.Name);
			CodeAssignStatement cas =
				new CodeAssignStatement(cvrex, new CodeVariableReferenceExpression("value"));
			mp.SetStatements.Add(cas);
			mp.GetStatements.Add(new CodeMethodReturnStatement(cvrex));
			cls.Members.Add(mp);
		}

		/// <summary>
		/// Adds the header array and the updater reference as properties, then adds an
		/// UpdateSoapHeaders method. Its raw snippet body replaces CustomSoapUnknownHeaders with
		/// the updater's Update() result when an updater is set, and otherwise leaves it unchanged.
		/// </summary>
		private static void addCodeToGeneratedProxyClass(CodeTypeDeclaration codeTypeDeclaration) {
			addPropertyToClass(codeTypeDeclaration, typeof(System.Web.Services.Protocols.SoapUnknownHeader[]), "CustomSoapUnknownHeaders", "customSoapUnknownHeaders");
			addPropertyToClass(codeTypeDeclaration, typeof(IUpdateUnknownSoapHeaders), "IUpdateSoapHeaders", "iUpdateSoapHeaders");
			String UpdateSoapHeadersMethodName = "UpdateSoapHeaders";
			CodeMemberMethod UpdateSoapHeadersMethod = new CodeMemberMethod();
			UpdateSoapHeadersMethod.Name = UpdateSoapHeadersMethodName;
			CodeTypeReference ctrUpdateSoapHeadersType = new CodeTypeReference(typeof(void));
			UpdateSoapHeadersMethod.ReturnType = ctrUpdateSoapHeadersType;
			CodeExpressionStatement ces = new CodeExpressionStatement(new CodeSnippetExpression(""+
					"\r\n\t\t\tif (null != IUpdateSoapHeaders)\r\n\t\t\t\tCustomSoapUnknownHeaders = IUpdateSoapHeaders.Update(/*data*/);\r\n"));
			UpdateSoapHeadersMethod.Statements.Add(ces);
			UpdateSoapHeadersMethod.Attributes = MemberAttributes.Public;
			UpdateSoapHeadersMethod.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference("ZalviRo.Web.Services.Client.InvisiblePropertyAttribute")));
			codeTypeDeclaration.Members.Add(UpdateSoapHeadersMethod);
		}

		/// <summary>
		/// The exact type test picks plain CodeMemberMethod members only, so constructors
		/// (CodeConstructor) and properties are skipped, while the UpdateSoapHeaders method added
		/// earlier does match.
		/// </summary>
		private static void addSoapHeaderAttributeToEachWebMethodInGeneratedProxyClass(CodeTypeDeclaration codeTypeDeclaration) {
			foreach (CodeTypeMember codeTypeMember in codeTypeDeclaration.Members) {
				if (codeTypeMember.GetType() == typeof(CodeMemberMethod)) { // this is a WebMethod
					CodeMemberMethod codeMemberMethod = (CodeMemberMethod)codeTypeMember;
					CodeAttributeDeclaration soapHeaderAttrDecl = new CodeAttributeDeclaration("SoapHeader");
					// The snippet keeps its own parentheses, so the attribute renders with a
					// parenthesized string literal naming the CustomSoapUnknownHeaders member.
					CodeAttributeArgument arg = new CodeAttributeArgument(new CodeSnippetExpression("(\"CustomSoapUnknownHeaders\")"));// SoapHeader(address)
					soapHeaderAttrDecl.Arguments.Add(arg);
					codeMemberMethod.CustomAttributes.Add(soapHeaderAttrDecl);
				}
			}
		}

		/// <summary>
		/// Does nothing unless a config is given and its Flags include Trace. In that case each
		/// method gets SoapTraceExtensionAttribute, with the file name (empty string when null) as
		/// a positional argument and Directory as a named one.
		/// </summary>
		private static void addSoapTraceExtensionAttributeToEachWebMethodInGeneratedProxyClass(
				CodeTypeDeclaration codeTypeDeclaration, SoapExtensionsConfig soapExtensionsConfig) {
			if (soapExtensionsConfig == null) return;
			if ((soapExtensionsConfig.Flags & SoapExtensionsConfigEnum.Trace) != SoapExtensionsConfigEnum.Trace) return;
			foreach (CodeTypeMember codeTypeMember in codeTypeDeclaration.Members) {
				if (codeTypeMember.GetType() == typeof(CodeMemberMethod)) { // this is a WebMethod
					CodeMemberMethod codeMemberMethod = (CodeMemberMethod)codeTypeMember;
					CodeAttributeArgument[] attrArgs = {
					 new CodeAttributeArgument(new CodePrimitiveExpression(soapExtensionsConfig.FileName ?? "")),
					new CodeAttributeArgument("Directory", new CodePrimitiveExpression(soapExtensionsConfig.Directory))
					};
					CodeAttributeDeclaration soapTraceExtensionAttrDecl =
						new CodeAttributeDeclaration("ZalviRo.Web.Services.SoapTraceExtensionAttribute", attrArgs);
					codeMemberMethod.CustomAttributes.Add(soapTraceExtensionAttrDecl);
				}
			}
		}

		/// <summary>
		/// Uses the same gating and member selection as the trace helper, keyed on the
		/// ReworkSAPR3EnterpriseMessages flag, and attaches
		/// SoapMessagesReworkerForR3EnterpriseAttribute with a fixed snippet argument.
		/// </summary>
		private static void addSoapMessagesReworkerForR3EnterpriseAttributeToEachWebMethodInGeneratedProxyClass(
				CodeTypeDeclaration codeTypeDeclaration, SoapExtensionsConfig soapExtensionsConfig) {
			if (soapExtensionsConfig == null) return;
			if ((soapExtensionsConfig.Flags & SoapExtensionsConfigEnum.ReworkSAPR3EnterpriseMessages) !=
					SoapExtensionsConfigEnum.ReworkSAPR3EnterpriseMessages) return;
			foreach (CodeTypeMember codeTypeMember in codeTypeDeclaration.Members) {
				if (codeTypeMember.GetType() == typeof(CodeMemberMethod)) { // this is a WebMethod
					CodeMemberMethod codeMemberMethod = (CodeMemberMethod)codeTypeMember;
					CodeAttributeArgument[] attrArgs = {
					 new CodeAttributeArgument(new CodeSnippetExpression("(\"some parameter\")"))
					};
					CodeAttributeDeclaration soapMessagesReworkerAttrDecl =
						new CodeAttributeDeclaration("ZalviRo.Web.Services.Client.Sap.SoapMessagesReworkerForR3EnterpriseAttribute", attrArgs);
					codeMemberMethod.CustomAttributes.Add(soapMessagesReworkerAttrDecl);
				}
			}
		}

		/// <summary>
		/// Only classes listing a base type reference named exactly the framework
		/// SoapHttpClientProtocol are changed. This runs before the textual base-class replacement
		/// in LoadServiceDescription, so the framework name still matches here.
		/// </summary>
		private static void updateGeneratedProxyClass(CodeNamespace nameSpace, SoapExtensionsConfig soapExtensionConfig) {
			foreach (CodeTypeDeclaration codeTypeDeclaration in nameSpace.Types) {
				if (codeTypeDeclaration.IsClass) {
					bool b = false;
					foreach (object obj in codeTypeDeclaration.BaseTypes) {
						if (obj.GetType() == typeof(System.CodeDom.CodeTypeReference)) {
							System.CodeDom.CodeTypeReference ctr = (System.CodeDom.CodeTypeReference)obj;
							if (ctr.BaseType == "System.Web.Services.Protocols.SoapHttpClientProtocol") {
								b = true;
							}
						}
					}
					if (b) {
						// Members are added before the attribute passes, so those passes also see
						// UpdateSoapHeaders.
						addCodeToGeneratedProxyClass(codeTypeDeclaration);
						addSoapHeaderAttributeToEachWebMethodInGeneratedProxyClass(codeTypeDeclaration);
						addSoapTraceExtensionAttributeToEachWebMethodInGeneratedProxyClass(codeTypeDeclaration, soapExtensionConfig);
						addSoapMessagesReworkerForR3EnterpriseAttributeToEachWebMethodInGeneratedProxyClass(codeTypeDeclaration, soapExtensionConfig);
					}
				}
			}
		}

		/// <summary>
		/// Downloads and parses the schema only when its URI string is already a key in the map,
		/// which manageImportedSchemas ensures by recording it first. When credentials are given,
		/// they go on the request with mutual authentication requested.
		/// </summary>
		private static XmlSchema readOneSchema(Uri schemaUri, ICredentials ic, Dictionary<string, Int32> mapAlreadySeenUrls) {
			XmlSchema xsdS = null;
			if (mapAlreadySeenUrls.ContainsKey(schemaUri.ToString())) {
				mapAlreadySeenUrls[schemaUri.ToString()] = 1;
				WebRequest wrS = WebRequest.Create(schemaUri);
				if (ic != null) {
					wrS.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;
					wrS.Credentials = ic;
				}
				xsdS = XmlSchema.Read(wrS.GetResponse().GetResponseStream(), null);
			}
			return xsdS;
		}

		/// <summary>
		/// Keeps only xs:import entries from a schema's Includes collection; include and redefine
		/// entries are not returned.
		/// </summary>
		private static List<XmlSchemaImport> getSchemasToImport(XmlSchemaObjectCollection schemaCollection) {
			List<XmlSchemaImport> xsiL = new List<XmlSchemaImport>();
			foreach (XmlSchemaObject xso in schemaCollection) {
				if (xso is XmlSchemaImport) {
					xsiL.Add((XmlSchemaImport)xso);
				}
			}
			return xsiL;
		}

		/// <summary>
		/// Seeds the seen map with the root URI, then fetches each wsdl:import once, resolving its
		/// location against the root. Each import is added to the importer and its schemas are
		/// followed with the import's own URL as base. The root document's schemas are handled
		/// last, using the same map.
		/// </summary>
		private static void manageImportedStuff(System.Web.Services.Description.ServiceDescription sd, string uri, System.Web.Services.Description.ServiceDescriptionImporter servImport,
				ICredentials ic) {
			Dictionary<string, Int32> mapAlreadySeenUrls = new Dictionary<string, Int32>();
			mapAlreadySeenUrls[uri] = 1;
			foreach (System.Web.Services.Description.Import i in sd.Imports) {
				string importLoc = new Uri(new Uri(uri), i.Location).ToString();
				if (!mapAlreadySeenUrls.ContainsKey(importLoc)) {
					mapAlreadySeenUrls[importLoc] = 1;
					WebRequest wrI = WebRequest.Create(importLoc);
					if (ic != null) {
						wrI.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;
						wrI.Credentials = ic;
					}
					System.Web.Services.Description.ServiceDescription sdI = System.Web.Services.Description.ServiceDescription.Read(wrI.GetResponse().GetResponseStream(), false);
					servImport.AddServiceDescription(sdI, String.Empty, String.Empty);
					manageImportedSchemas(sdI.Types.Schemas.ToArray(), importLoc, servImport, ic, mapAlreadySeenUrls);
				}
			}
			manageImportedSchemas(sd.Types.Schemas.ToArray(), uri, servImport, ic, mapAlreadySeenUrls);
		}

		/// <summary>
		/// Recurses depth-first through xs:import chains, resolving each schema's imports against
		/// its own URL. Marking a URL as seen before fetching it stops cycles where two schemas
		/// import each other, and every fetched schema is added to the importer's schema set.
		/// </summary>
		private static void manageImportedSchemas(XmlSchema[] schemas, string uri, System.Web.Services.Description.ServiceDescriptionImporter servImport,
				ICredentials ic, Dictionary<string, Int32> mapAlreadySeenUrls) {
			foreach (XmlSchema x in schemas) {
				List<XmlSchemaImport> xsiL = getSchemasToImport(x.Includes);
				foreach (XmlSchemaImport xi in xsiL) {
					Uri baseUri = new Uri(uri);
					string loc = xi.SchemaLocation;
					Uri schemaUriToImport = new Uri(baseUri, loc);
					if (!mapAlreadySeenUrls.ContainsKey(schemaUriToImport.ToString())) {
						mapAlreadySeenUrls[schemaUriToImport.ToString()] = 1;
						try {
							XmlSchema xsdS = readOneSchema(schemaUriToImport, ic, mapAlreadySeenUrls);
							servImport.Schemas.Add(xsdS);
							manageImportedSchemas(new XmlSchemas { xsdS }.ToArray(), schemaUriToImport.ToString(), servImport, ic, mapAlreadySeenUrls);
						} catch (Exception) {
							throw;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the credential kind to an ICredentials. Windows uses the process's default network
		/// credentials, and WindowsLogin and Login build a NetworkCredential that includes the
		/// domain only when it is non-empty. A null info or any other kind gives null, so requests
		/// go without credentials.
		/// </summary>
		private static ICredentials getCredentials(CredentialsInfo credentialsInfo) {
			if (credentialsInfo == null) return null;
			switch(credentialsInfo.CredentialsType) {
				case CredentialsTypeEnum.Windows:
					return CredentialCache.DefaultNetworkCredentials;
				case CredentialsTypeEnum.WindowsLogin:
				case CredentialsTypeEnum.Login:
					if ((credentialsInfo.WindowsDomain != null) && (credentialsInfo.WindowsDomain != "")) {
						return new NetworkCredential(credentialsInfo.WindowsUser, credentialsInfo.WindowsPass, credentialsInfo.WindowsDomain);
					} else {
						return new NetworkCredential(credentialsInfo.WindowsUser, credentialsInfo.WindowsPass);
					}
				default:
					return null;
			}
		}

		/// <summary>
		/// Copies the operation children of every portType after the first into the first, then
		/// does the same for binding elements. For example, portTypes with 3 and 2 operations leave
		/// the first with 5. Nodes are cloned, so the later elements keep their own operations.
		/// </summary>
		private static string reworkSapR3WSDL(string wsdl) {
			XmlDocument xdoc = new XmlDocument();
			xdoc.LoadXml(wsdl);
			XmlDocumentTools.NamespaceInfo quavevio = XmlDocumentTools.CreateXmlNamespaceManager(xdoc);
			// The prefix is bound to the WSDL 1.1 namespace so the XPath below can address its
			// elements.
			quavevio.AddNamespace("ab", "http://schemas.xmlsoap.org/wsdl/");
			XmlNodeList l = xdoc.SelectNodes("//ab:portType", quavevio);
			if (l.Count > 1) {
				XmlNode n = l[0];
				for (Int32 ix = 1; ix < l.Count; ix++) {
					foreach (XmlNode n2 in l[ix].SelectNodes("*[name()='operation']")) {
						n.AppendChild(n2.CloneNode(true));
					}
				}
			}

			XmlNodeList lb = xdoc.SelectNodes("//ab:binding", quavevio);
			if (lb.Count > 1) {
				XmlNode nb = lb[0];
				for (Int32 ix = 1; ix < lb.Count; ix++) {
					foreach (XmlNode n2 in lb[ix].SelectNodes("*[name()='operation']")) {
						nb.AppendChild(n2.CloneNode(true));
					}
				}
			}
			return xdoc.OuterXml;
		}

		/// <summary>
		/// Runs the full load: fetch and parse the WSDL, add imports, generate and patch the proxy
		/// code, compile it, and build one OneServiceDescriptionXO per service with ports. Network,
		/// parse and compile failures surface as exceptions.
		/// </summary>
		public static ServicesDescriptionXO LoadServiceDescription(string uri, string protocolName, bool bLoadMethodsInfo, 
				CredentialsInfo credentialsInfo, SoapExtensionsConfig soapExtensionsConfig, 
				IGetDefaultArraySize iGetDefaultArraySize, string soapHttpClientProtocolTypeName = "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol") {
			// erase all locked files
			TempLockedFilesToDelete tlftd = new TempLockedFilesToDelete();
			// Compiled proxy assemblies are registered for deletion further down; files freed
			// since an earlier run are removed here.
			tlftd.TryDeleteUnlockedFiles();
			// if uri has a ?wsdl url we'll first try here. In case of failure we'll append it
			bool repeat = true;
			ServicesDescriptionXO sd = null;
			System.Web.Services.Description.ServiceDescription serviceDescription = null;
			ICredentials cred = getCredentials(credentialsInfo);
			string requestUri = uri;
			// At most two passes are made. A failure other than WebException, on a URI not
			// starting with file: and not ending in .wsdl or ?wsdl, appends ?wsdl and retries: a
			// URI ending in /Service.asmx becomes /Service.asmx?wsdl. That new URI ends in ?wsdl,
			// so a second failure is rethrown, and a WebException is always rethrown.
			do {
				repeat = false;
				try {
					// The result keeps the caller's uri even when ?wsdl was appended for the
					// request.
					sd = new ServicesDescriptionXO(uri);
					WebRequest wr = WebRequest.Create(requestUri);
					if (cred != null) {
						wr.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;
						wr.Credentials = cred;
					}
					Stream stream = wr.GetResponse().GetResponseStream();
					using (stream) {
						bool reworkSapR3WsdlContent = false;
						if (soapExtensionsConfig != null) {
							if ((soapExtensionsConfig.Flags & SoapExtensionsConfigEnum.ReworkSAPR3EnterpriseMessages) == 
									SoapExtensionsConfigEnum.ReworkSAPR3EnterpriseMessages) {
								reworkSapR3WsdlContent = true;
							}
						}
						// With the rework flag set, the whole response is read into a string, its
						// portTypes and bindings are merged by reworkSapR3WSDL, and the result is
						// parsed. Otherwise the stream is parsed directly.
						if (reworkSapR3WsdlContent) {
							serviceDescription = 
								System.Web.Services.Description.ServiceDescription.Read(
									Streams.CreateStreamFromString(reworkSapR3WSDL(Streams.GetStringFromStream(stream, true))));
						} else {
							serviceDescription = 
								System.Web.Services.Description.ServiceDescription.Read(stream, false);
						}
						sd.serviceDescription = serviceDescription;
					}
				} catch (Exception e) {
					if (!(e is WebException)) {
						string url = requestUri.ToLower();
						if (!(url.StartsWith("file:") || url.EndsWith(".wsdl") || url.EndsWith("?wsdl"))) {
							requestUri = requestUri + "?wsdl";
							repeat = true;
						}
					}
					if (!repeat) throw;
				}
			} while (repeat);
			// create namespace
			System.Web.Services.Description.ServiceDescriptionImporter servImport = new System.Web.Services.Description.ServiceDescriptionImporter();
			servImport.AddServiceDescription(serviceDescription, String.Empty, String.Empty);
			// Imports are resolved against the original uri, not the possibly extended request
			// URI.
			manageImportedStuff(serviceDescription, uri, servImport, cred);
			servImport.ProtocolName = protocolName;
			// GenerateProperties makes the importer emit properties instead of public fields on
			// the generated data types.
			servImport.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties;

			CodeNamespace codeNamespace = new CodeNamespace();
			CodeCompileUnit codeUnit = new CodeCompileUnit();
			codeUnit.Namespaces.Add(codeNamespace);
			System.Web.Services.Description.ServiceDescriptionImportWarnings io = servImport.Import(codeNamespace, codeUnit);
			CSharpCodeProvider codeProvider = new CSharpCodeProvider(
				new Dictionary<string, string>() { { "CompilerVersion", "v4.0" } });

			CodeGeneratorOptions cgo = new CodeGeneratorOptions();

			StringWriter stringWriter = new StringWriter(System.Globalization.CultureInfo.CurrentCulture);

			// Patching must happen before code generation so that both the generated text and the
			// DOM carry the extra members and attributes.
			updateGeneratedProxyClass(codeNamespace, soapExtensionsConfig);

			codeProvider.GenerateCodeFromNamespace(codeNamespace, stringWriter, cgo);

			StringBuilder builder = stringWriter.GetStringBuilder();
			string s = null;
			// When a replacement type name is given, every occurrence of the framework
			// SoapHttpClientProtocol name in the generated text is swapped for it, so the proxies
			// derive from that type. A null name leaves s null, and the DOM is compiled instead.
			if (soapHttpClientProtocolTypeName != null) {
				s = builder.ToString();
				s = s.Replace("System.Web.Services.Protocols.SoapHttpClientProtocol", soapHttpClientProtocolTypeName);
			}

			// The protocol types and this client are referenced from the assembly files that hold them.
			string strCwsAssemblyLocation = System.Reflection.Assembly.
						GetAssembly(typeof(ZalviRo.Web.Services.Protocols.IUpdateUnknownSoapHeaders)).
						Location;
			string strCwsClientAssemblyLocation = System.Reflection.Assembly.
						GetAssembly(typeof(ServicesDescription)).
						Location;

			// Distinct drops the second path when both types live in one assembly.
			CompilerParameters cparms = new CompilerParameters
				(new string[] {
					"System.dll", "System.Net.dll", "System.Web.Services.dll", "System.Xml.dll", "System.Data.dll",
					strCwsAssemblyLocation,
					strCwsClientAssemblyLocation
				}.Distinct().ToArray()
			);
			cparms.GenerateExecutable = false;
			cparms.GenerateInMemory = false;
			cparms.TreatWarningsAsErrors = false;
			cparms.WarningLevel = 4;
			cparms.IncludeDebugInformation = true;
			cparms.GenerateInMemory = false;
			string temp = System.Environment.GetEnvironmentVariable("TEMP");
			// Temporary compiler files go to the TEMP directory and are kept, since keepFiles is
			// true.
			cparms.TempFiles = new TempFileCollection(temp, true);

			CompilerResults cr;
			if (s != null) {
				cr = codeProvider.CompileAssemblyFromSource(cparms, s);
			} else {
				cr = codeProvider.CompileAssemblyFromDom(cparms, codeUnit);
			}

			Assembly a;
			// All compiler errors are joined, one per line, into a single exception message.
			if (cr.Errors.HasErrors) {
				string errors = "";
				foreach (object obj in cr.Errors) {
					errors += obj.ToString()+ "\r\n";
				}
				throw new Exception(errors);
			}

			a = cr.CompiledAssembly;
			// A loaded assembly's file stays locked, so it is queued for deletion on a later run.
			tlftd.AddFile(a.Location);
			foreach (System.Web.Services.Description.Service service in serviceDescription.Services) {
				// Services without ports are skipped.
				if (service.Ports.Count > 0) {
					OneServiceDescriptionXO osd = new OneServiceDescriptionXO(uri, service, a, bLoadMethodsInfo, 
						protocolName, iGetDefaultArraySize);
					sd.Add(osd);
				}
			}
			return sd;
		}

		/// <summary>
		/// Delegates with no credentials; the five arguments resolve to the overload taking
		/// CredentialsInfo.
		/// </summary>
		public static ServicesDescriptionXO LoadServiceDescription(string uri, string protocolName, 
				bool bLoadMethodsInfo, string soapHttpClientProtocolTypeName = "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol") {
			return LoadServiceDescription(uri, protocolName, bLoadMethodsInfo, null, soapHttpClientProtocolTypeName);
		}

		public static ServicesDescriptionXO LoadServiceDescription(string uri, bool bLoadMethodsInfo, CredentialsInfo credentialsInfo,
				string soapHttpClientProtocolTypeName = "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol") {
			return LoadServiceDescription(uri, "Soap", bLoadMethodsInfo, credentialsInfo, soapHttpClientProtocolTypeName);
		}

		public static ServicesDescriptionXO LoadServiceDescription(string uri, bool bLoadMethodsInfo, 
				string soapHttpClientProtocolTypeName = "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol") {
			return LoadServiceDescription(uri, "Soap", bLoadMethodsInfo, null, soapHttpClientProtocolTypeName);
		}

		public static ServicesDescriptionXO LoadServiceDescription(string uri, string protocolName, 
				bool bLoadMethodsInfo, CredentialsInfo credentialsInfo,
				string soapHttpClientProtocolTypeName = "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol") {
			// Passes no extension config and no default array size provider.
			return LoadServiceDescription(uri, protocolName, bLoadMethodsInfo, credentialsInfo, 
				null, null, soapHttpClientProtocolTypeName);
		}

		public static ServicesDescriptionXO LoadServiceDescription(string uri, bool bLoadMethodsInfo, CredentialsInfo credentialsInfo,
				SoapExtensionsConfig soapExtensionsConfig, string soapHttpClientProtocolTypeName = "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol") {
			// Fixes the protocol to Soap and passes no default array size provider.
			return LoadServiceDescription(uri, "Soap", bLoadMethodsInfo, credentialsInfo, soapExtensionsConfig, 
				null, soapHttpClientProtocolTypeName);
		}

		public string Url {
			get {
				return url;
			}
		}

		public System.Web.Services.Description.ServiceDescription ServiceDescription {
			get {
				return serviceDescription;
			}
		}
	}

	[ComVisible(true),
	Guid("3F801CE6-6EB2-403f-8569-9DB182BFFEDA")]

	public class ServicesDescriptionFactoryXO : IServicesDescriptionFactory {
		/// <summary>
		/// Exposes the static loader to COM clients with no credentials or extension config.
		/// </summary>
		public IServicesDescription LoadServiceDescription(string uri, string protocolName, bool bLoadMethodsInfo) {
			return ServicesDescription.LoadServiceDescription(uri, protocolName, bLoadMethodsInfo);
		}
	}

	[ComVisible(true),
	Guid("69246E19-C34C-42be-A7EF-214B057BAF42")]

	public class ServicesDescriptionXO : ServicesDescription, IServicesDescription {
		public ServicesDescriptionXO(string url) : base(url) { }

		/// <summary>
		/// Copies the list into a new interface-typed array on each read, so changes to that array
		/// do not affect the list.
		/// </summary>
		IOneServiceDescription[] IServicesDescription.Services {
			get {
				OneServiceDescriptionXO[] osdxo = this.ToArray();
				Int32 END = osdxo.Count();
				IOneServiceDescription[] osd = new IOneServiceDescription[END];
				for (Int32 ix = 0; ix < END; ix++) osd[ix] = osdxo[ix];
				return osd;
			}
		}

		string IServicesDescription.Url {
			get {
				return this.Url;
			}
		}
	}

	/// <summary>
	/// Carries the flags chosen at construction, which stay fixed, plus the trace file name and
	/// directory that LoadServiceDescription writes into the trace attribute.
	/// </summary>
	public class SoapExtensionsConfig {
		private SoapExtensionsConfigEnum  flags;

		public SoapExtensionsConfigEnum Flags {
			get { return this.flags; }
		}

		public String Directory { get; set; }

		public String FileName { get; set; }

		public SoapExtensionsConfig(SoapExtensionsConfigEnum flags) {
			this.flags = flags;
		}
	}
}
