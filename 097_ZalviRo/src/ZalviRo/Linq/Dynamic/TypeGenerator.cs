/*
 * Builds C# source text for a class from a list of field names and types by filling string
 * templates, then compiles it with CodeDom and loads the resulting nested class by reflection.
 * Names pass through MakeIdentifier first, using the keyword table the static constructor fills.
 * The OnCodeGenerated event receives the source before compiling, and compile errors surface as
 * one InvalidOperationException. The generated class converts values by calling back into the
 * static Convert here and implements IGetSetData for array round-trips. SampleUsage and Demo
 * exercise the whole path with a dynamic LINQ query.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;
using System.Globalization;

namespace ZalviRo.Linq.Dynamic
{
    public class TypeGenerator
    {
		/// <summary>
		/// Yields ten rows, {"data0", 0} through {"data9", 9}, matching the two-field layout
		/// SampleUsage defines.
		/// </summary>
		private static IEnumerable<object[]> AsMyClassEnumerable()
		{
			for (int i = 0; i < 10; i++)
				yield return new object[]{"data"+i, i};
		}

		/// <summary>
		/// The class name "enum" is a keyword, so MakeIdentifier turns it into "_enum". Since no
		/// "dataN" value contains "to", only field2 &gt; 2 selects rows: data3 through data9.
		/// </summary>
		private static IEnumerable<object[]> SampleUsage()
		{
			var FieldsDefinition = new List<IFieldDefinition>();
			FieldsDefinition.Add(new FieldDefinition { FieldName = "field1", FieldType = typeof(string) });
			FieldsDefinition.Add(new FieldDefinition { FieldName = "field2", FieldType = typeof(int) });

			var myType = TypeGenerator.GenerateType("MyNameSpace", "enum", FieldsDefinition);

			var o = myType.AsEnumerable(AsMyClassEnumerable());

			var myIQueryable = o.AsQueryable();

			string expression = "Products.Where(Product => (Product.field1 == \"to\"\"to\" || Product.field2 > 2))";

			// The same name is used as the source identifier in the expression and as the
			// dictionary key, so the parser binds it to myIQueryable.
			var className = myType.Type.Name;
			expression = className + ".Where(x => (x.field1 == \"to\"\"to\" || x.field2 > 2))";

			var dataSources = new Dictionary<string,object>();
			dataSources.Add(className, myIQueryable);

			Expression e = System.Linq.Dynamic.DynamicExpression.Parse(myType.QueryableType, expression, dataSources);

			// Building the query on the source's own provider keeps it executable; running happens
			// only during the foreach.
			var query = myIQueryable.Provider.CreateQuery(e);

			foreach (var v in query)
			{
				// Each result is an instance of the generated class, which implements IGetSetData,
				// so it flattens back to an object array.
				var cc = v as IGetSetData;
				yield return cc.GetData();
			}
		}

		/// <summary>
		/// Writes one line per result row, with values comma-separated and null shown as
		/// &lt;null&gt; (e.g. "data3, 3"), and hands the whole text to Show.
		/// </summary>
		public static void Demo(IDemoMessageBox msgBoxImpl)
		{
			StringBuilder sb = new StringBuilder();

			foreach (var v in SampleUsage())
			{
				int x, y;
				for (x = v.Length, y = 0; y < x; y++)
				{
					if (y > 0)
					{
						sb.Append(", ");
					}
					sb.Append(null != v[y] ? v[y].ToString() : "<null>");
				}
				sb.Append(System.Environment.NewLine);
			}
			msgBoxImpl.Show(sb.ToString());
		}

		public class OnCodeGeneratedEventArgs
		{
			public string Code { get; set; }
		}

		public delegate void OnCodeGeneratedEventHandler(
			object sender, OnCodeGeneratedEventArgs args);

		/// <summary>
		/// Raised with the full generated source before compilation, so subscribers see it even
		/// when compiling then fails.
		/// </summary>
		public event OnCodeGeneratedEventHandler OnCodeGenerated;

#region CodeConstant
        // Start the Code with the namespace name

        private static string startCode =
@"
using System;
using System.Collections.Generic;
using ZalviRo.Linq.Dynamic;

namespace #NameSpace#
{
    public class Program
    {
		public class ";
		
		// className then : IGetSetData
		// then fields public string Name { get; set; }

		private const string codePart1 =
@"
		#ClassName# : ZalviRo.Linq.Dynamic.IGetSetData
		{
			private static object Convert(object obj, Type type) { return ZalviRo.Linq.Dynamic.TypeGenerator.Convert(obj, type); }
";

// FieldDefinition
const string codePart2 =
@"
			public #FieldType# #FieldName# { get; set; }
";

// #ClassName#
const string codePart3 =
@"
			public static IEnumerable<#ClassName#> AsEnumerable(IEnumerable<object[]> rows)
			{
				foreach (var v in rows)
				{
					var row = new #ClassName#();
";

// FieldDefinition # index #
const string codePart4 =
@"
					//row.#FieldName# = v[#index#] as #FieldType#;
					row.#FieldName# = (#FieldType#) Convert(v[#index#] ,typeof(#FieldType#));
";

/// <summary>
/// #NumberOfFields# is the field count, so the array fits the indexes 0..n-1 that codePart6 writes.
/// </summary>
const string codePart5 =
@"
					yield return row;
				}
				yield break;
			}
			
			public object[] GetData()
			{
				object[] ret = new object[#NumberOfFields#];
";

// # index #
const string codePart6 =
@"
				ret[#index#] = this.#FieldName#;
";

/// <summary>
/// Closes GetData and opens SetData, whose body codePart8 supplies; endCode then closes SetData and
/// the class and adds Main.
/// </summary>
const string codePart7 =
@"
				return ret;
			}

			public void SetData(object[] data)
			{";

// FieldDefinition
const string codePart8 =
@"
				//#FieldName# = data[#index#] as #FieldType#;
				this.#FieldName# = (#FieldType#) Convert(data[#index#] ,typeof(#FieldType#));
";

		// end the code after the field definition
		private const string endCode =
@"
			}
		}
        public static void Main()
        {
			Console.WriteLine(""Hello, world!"");
        }
    }
}
";

#endregion CodeConstant

#region Reserved

/// <summary>
/// Set of reserved words, built once from keywords; MakeIdentifier checks names against it to
/// decide on a prefix.
/// </summary>
private static Hashtable _keywordsTable;

private static string[] keywords = new string[] { "abstract", "event", "new", "struct", "as", "explicit", "null", "switch", "base", "extern",
                                                 "this", "false", "operator", "throw", "break", "finally", "out", "true", "fixed", "override", 
                                                 "try","case", "params", "typeof", "catch", "for", "private", "foreach", "protected", "checked",
                                                 "goto", "public", "unchecked", "class", "if", "readonly", "unsafe", "const", "implicit", "ref",
                                                 "continue", "in", "return", "using", "virtual", "default", "interface", "sealed", "volatile", "delegate",
                                                 "internal", "do", "is", "sizeof", "while", "lock", "stackalloc", "else", "static", "enum", "namespace",
                                                 "object", "bool", "byte", "float", "uint", "char", "ulong", "ushort", "decimal", "int", "sbyte", "short",
                                                 "double", "long", "string", "void", "partial", "yield", "where"};

#endregion Reserved

		/// <summary>
		/// Runs before any member is used, so the keyword table exists before the first
		/// MakeIdentifier call.
		/// </summary>
		static TypeGenerator()
		{
			FillKeywordTable();
		}

        public string NameSpace { get; private set; }
        public string ClassName { get; private set; }
		public IList<IFieldDefinition> FieldsDefinition { get; private set; }

        public ITypeInformation GenerateType()
        {
            return InternalGenerateType(NameSpace, ClassName, FieldsDefinition);
        }

		/// <summary>
		/// The field list is copied, so later changes to the caller's list do not change what is
		/// generated.
		/// </summary>
		public TypeGenerator(string nameSpace, string className, IList<IFieldDefinition> fieldsDefinition)
        {
			this.NameSpace = nameSpace;
            ClassName = className;
            FieldsDefinition = new List<IFieldDefinition>(fieldsDefinition);
        }

        public static ITypeInformation GenerateType(string nameSpace, string className, IList<IFieldDefinition> fieldsDefinition)
        {
            return new ZalviRo.Linq.Dynamic.TypeGenerator(nameSpace, className, fieldsDefinition).GenerateType();
        }

		private static string GetLine(string s, int line)
		{
			string[] ss = s.Split('\n');
			if (line > 0 && line < ss.Length)
				return ss[line - 1];
			return "<unknown code>";
		}

        private ITypeInformation InternalGenerateType( string nameSpace, string className, IList<IFieldDefinition> fieldsDefinition)
        {
			// Pairs each raw field name with its sanitized C# name, e.g. "my-field" with
			// "my_field".
			var fieldsNameAndType =
				fieldsDefinition.Select(data => new { data.FieldName, data.FieldType,
					CSharpFieldName = MakeIdentifier(data.FieldName)
                }).ToList();

			IList<IFieldDefinition> f = fieldsNameAndType.Select(data => new FieldDefinition
			{
				FieldName = MakeIdentifier(data.CSharpFieldName),
				FieldType = data.FieldType
			}).ToList<IFieldDefinition>();

			// Maps the original name/type pair to the C# name by value; a duplicate pair
			// overwrites, so the last one wins.
			IDictionary<IFieldDefinition, string> s = new Dictionary<IFieldDefinition, string>(new FieldDefinition.FieldDefinitionEqualityComparer());

			foreach (var data in fieldsNameAndType)
			{
				s[new FieldDefinition() { FieldName = data.FieldName, FieldType = data.FieldType }] = data.CSharpFieldName;
			}

			nameSpace = MakeNameSpace(nameSpace);
			className = MakeIdentifier(className);

			string code = BuildCode(nameSpace, className, f);

			{
				if (null != OnCodeGenerated)
				{
					OnCodeGenerated(this, new OnCodeGeneratedEventArgs { Code = code });
				} 

				//Build code to Memory
				var provider = new CSharpCodeProvider();
				var parameters = new CompilerParameters();

				// Referencing this assembly lets the generated code resolve IGetSetData and
				// TypeGenerator.Convert.
				var X = Assembly.GetExecutingAssembly ();
				parameters.ReferencedAssemblies.Add(X.Location);

				parameters.IncludeDebugInformation = true;

				// True - memory generation, false - external file generation
				parameters.GenerateInMemory = true;

				// This overrides the line above, so the assembly is written to disk; with
				// keepFiles true, temporary files stay in the TEMP directory.
				parameters.GenerateInMemory = false;
				parameters.TempFiles = new TempFileCollection(Environment.GetEnvironmentVariable("TEMP"), true);
				parameters.GenerateExecutable = false;

				//Make the build
				var results = provider.CompileAssemblyFromSource(parameters, code);

				// Every error is gathered, together with its source line from GetLine, into a
				// single exception message.
				if (results.Errors.HasErrors)
				{
					var errors2 = new StringBuilder();
					foreach (CompilerError error in results.Errors)
					{
						errors2.AppendLine(String.Format("Error ({0}) at {1},{2}: {3} ; {4}", 
							error.ErrorNumber, error.Line, error.Column, error.ErrorText, GetLine(code, error.Line)));
					}
					throw new InvalidOperationException(errors2.ToString());
				}
				
                Assembly dynamicAssembly = results.CompiledAssembly;

				// Reflection names nested types with '+', so the class is found as
				// "ns.Program+cls".
				string s3 = nameSpace + ".Program";
				System.Type programType = dynamicAssembly.GetType(s3);
				System.Type dynamicType = dynamicAssembly.GetType(s3 + "+" + className);

				Type enumGenericType = typeof(IEnumerable<>);
				Type tutu = enumGenericType.MakeGenericType(new [] { dynamicType }); 

				var asEnumerable = dynamicType.GetMethod("AsEnumerable");

				return new TypeInformation(s, dynamicType, asEnumerable);
			}
        }

		/// <summary>
		/// A null input gives null for reference types and Nullable&lt;T&gt;, and default for other
		/// value types (int gives 0). Otherwise ChangeType runs with the invariant culture, so
		/// "1.5" parses the same in any locale. For Nullable&lt;T&gt; the conversion targets T,
		/// e.g. "5" to int? yields a boxed 5.
		/// </summary>
		public static object Convert(object obj, Type type)
		{
			object value;
			bool nullableType = IsNullable (type);

			if (null == obj)
			{
				//evaluate nested if's
				if (nullableType)
				{
					if (null == Nullable.GetUnderlyingType(type))
					{
						value = System.Convert.ChangeType(obj, type, CultureInfo.InvariantCulture);
					}
					else
					{
						value = Activator.CreateInstance (type);
					}
				}
				else
				{
					value = Activator.CreateInstance (type);
				}
			}
			else if (type.IsValueType)
			{
				//evaluate nested if's
				Type rootType;
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					rootType = Nullable.GetUnderlyingType(type);
				}
				else
				{
					rootType = type;
				}
				value = System.Convert.ChangeType(obj, rootType, CultureInfo.InvariantCulture);
			}
			else
			{
				value = System.Convert.ChangeType(obj, type, CultureInfo.InvariantCulture);
			}

			return value;
		}

		/// <summary>
		/// True for reference types and Nullable&lt;T&gt;; false only for plain value types such as
		/// int.
		/// </summary>
		public static bool IsNullable(Type type)
		{
			if (!type.IsValueType) return true; // ref-type

			if (null != Nullable.GetUnderlyingType(type)) return true;

			return false;
		}

		/// <summary>
		/// Fills one template copy per field. Nullable&lt;T&gt; is written as "T?", because its
		/// FullName is not valid C# source. #index# counts 0, 1, 2… only when withIndex is set.
		/// </summary>
		private static void AppendFields(StringBuilder sb, string codePart, IList<IFieldDefinition> fieldsDefinition, bool withIndex)
		{
			int i = 0;
			foreach (var data in fieldsDefinition)
			{
				string cc;
				if (IsNullable (data.FieldType))
				{
					var underLyingNullableType = Nullable.GetUnderlyingType(data.FieldType);
					if (null == underLyingNullableType)
					{
						cc = codePart
							.Replace("#FieldType#", data.FieldType.FullName)
							.Replace("#FieldName#", data.FieldName);
					}
					else
					{
						cc = codePart
							.Replace ("#FieldType#", underLyingNullableType.FullName + "?")
							.Replace ("#FieldName#", data.FieldName);
					}
				}
				else
				{
					cc = codePart
						.Replace ("#FieldType#", data.FieldType.FullName)
						.Replace ("#FieldName#", data.FieldName);
				}

				if (withIndex)
				{
					cc = cc.Replace("#index#", i.ToString());
					i++;
				}
				sb.Append (cc);
			}
		}

        /// <summary>
        /// Order matters: properties first, then AsEnumerable assignments, GetData and SetData, all
        /// sharing one field order so index i means the same field everywhere.
        /// </summary>
        private static string BuildCode(string nameSpace, string className, IList<IFieldDefinition> fieldsDefinition)
        {
			// Build the code to be compiled
			StringBuilder sb = new StringBuilder();

			sb.Append(startCode.Replace("#NameSpace#", nameSpace));
			sb.Append(codePart1.Replace("#ClassName#", className));

			// FieldDefinition
			AppendFields(sb, codePart2, fieldsDefinition, false);

			sb.Append(codePart3.Replace("#ClassName#", className));
			// FieldDefinition # index #
			AppendFields(sb, codePart4, fieldsDefinition, true);

			sb.Append(codePart5.Replace("#NumberOfFields#", fieldsDefinition.Count.ToString()));
			// # index #
			AppendFields(sb, codePart6, fieldsDefinition, true);

			sb.Append(codePart7);

			// FieldDefinition
			AppendFields(sb, codePart8, fieldsDefinition, true);

			sb.Append(endCode);

			return sb.ToString();
        }

		/// <summary>
		/// Empty segments are dropped, and each part is sanitized, e.g. "a..class" becomes
		/// "a._class".
		/// </summary>
		private string MakeNameSpace(string ns)
		{
			string[] ss = ns.Split(new []{'.'}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < ss.Length; i++)
			{
				ss[i] = MakeIdentifier(ss[i]);
			}
			string s = string.Join(".", ss);
			return s;
		}

		/// <summary>
		/// A keyword gets a prefix ("enum" becomes "_enum"). A bad first character is kept but
		/// prefixed ("1st" becomes "_1st"). Later bad characters are replaced ("my-field" becomes
		/// "my_field"). An empty name throws at s[0].
		/// </summary>
		private string MakeIdentifier(string s)
		{
			if (_keywordsTable.Contains(s))
			{
				return GetKeyWorkIdentifierStartString(s) + s;
			}

			if (!IsIdentifierStartCharacter(s[0]))
			{
				s = GetNonIdentifierStartCharReplacement(s[0]) + s;
			}

			StringBuilder stringBuilder = null;
			// The builder is created lazily at the first bad character, seeded with the valid
			// prefix; unchanged names skip allocation.
			for (int i = 1; i < s.Length; i++)
			{
				if (!IsIdentifierPartCharacter(s[i]))
				{
					if (stringBuilder == null)
					{
						stringBuilder = new StringBuilder(s.Substring(0, i));
					}
					stringBuilder.Append(GetNonIdentifierPartCharReplacement(s[i]));
				}
				else if (stringBuilder != null)
				{
					stringBuilder.Append(s[i]);
				}
			}
			if (stringBuilder != null)
			{
				s = stringBuilder.ToString();
			}
			return s;
		}
		/// <summary>
		/// Virtual hooks let a subclass choose other prefixes or replacements; each default is "_".
		/// </summary>
		protected virtual string GetKeyWorkIdentifierStartString(string keyword)
		{
			return "_";
		}

		protected virtual string GetNonIdentifierStartCharReplacement(char c)
		{
			return "_";
		}
		protected virtual string GetNonIdentifierPartCharReplacement(char c)
		{
			return "_";
		}

		/// <summary>
		/// The lock and null check keep the table from being built twice.
		/// </summary>
		private static void FillKeywordTable()
		{
			lock (keywords)
			{
				if (TypeGenerator._keywordsTable == null)
				{
					TypeGenerator._keywordsTable = new Hashtable();
					foreach (string keyword in TypeGenerator.keywords)
					{
						TypeGenerator._keywordsTable.Add(keyword, keyword);
					}
				}
			}
		}

		/// <summary>
		/// '@' is accepted as a start character, and char.IsLetter admits non-ASCII letters.
		/// </summary>
		private static bool IsIdentifierStartCharacter(char c)
		{
			return c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c == '_' || c == '@' || char.IsLetter(c);
		}
		/// <summary>
		/// Unlike the start check, this admits digits but not '@'.
		/// </summary>
		private static bool IsIdentifierPartCharacter(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || char.IsLetter(c);
		}
		/// <summary>
		/// Output sink for Demo's text.
		/// </summary>
		public interface IDemoMessageBox
		{
			void Show(string msg);
		}

	}
}
