/*
 * Parses and prints a compact text form of SQL Server index definitions and turns them into CREATE
 * INDEX statements. IndexesDefinition.FromString splits a semicolon list and hands each piece to
 * IndexDefinition.FromString, then checks the set as a whole: at most one clustered index and no
 * repeated index names. IndexDefinition.ToSql builds the statement for one index against a table
 * path, and ToString writes back the compact form that FromString reads. Parse errors surface as
 * IndexDefinitionException, whose type names the rule that was broken.
 */
using ZalviRo.Core.Strings;
using ZalviRo.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviRo.TabularData.OrmCache.Indexes
{
    /// <summary>
    /// Raised for malformed index text; each constructor without a type argument uses the Generic
    /// type.
    /// </summary>
    public class IndexDefinitionException : ZalviRo.Core.Exception<IndexDefinitionExceptionType>
    {
        public IndexDefinitionException(string msg, IndexDefinitionExceptionType type) : base(msg, null, type) { }
        public IndexDefinitionException(string msg) : base(msg, null, IndexDefinitionExceptionType.Generic) { }
        public IndexDefinitionException(string msg, Exception innerException, IndexDefinitionExceptionType type) : base(msg, innerException, type) { }
        public IndexDefinitionException(string msg, Exception innerException) : base(msg, innerException, IndexDefinitionExceptionType.Generic) { }
        /// <summary>
        /// Always throws, with "Invalid index definition: " put before the text, so every check in
        /// FromString that calls it ends the parse there.
        /// </summary>
        public static void Throw(string s, IndexDefinitionExceptionType type) { throw new IndexDefinitionException("Invalid index definition: " + s, type); }
    }

    public class IndexDefinition : IIndexDefinition
    {
        /// <summary>
        /// Gives an empty name and an empty field list; FromString replaces both lists while
        /// parsing.
        /// </summary>
        public IndexDefinition()
        {
            this.Name = string.Empty;
            this.Fields = new List<string>();
        }

        public IndexDefinition(bool unique, string name, IList<string> fields)
        {
            this.Unique = unique;
            this.Name = name;
            this.Fields = fields;
            this.IncludedFields = new List<string>();
        }

        /// <summary>
        /// Reads text such as "_cuix(PK_T, A, B, $i, C)". A leading underscore sets
        /// CreateBeforePopulate, and the keyword before "(" picks the clustered and unique flags.
        /// The first comma-separated item is the index name, the next items are key fields, and the
        /// items after "$i" are included fields. That example gives a clustered unique index PK_T
        /// on A and B that includes C.
        /// </summary>
        public static IndexDefinition FromString(string s)
        {
            IndexDefinition id = new IndexDefinition();

            s = s.Trim();

            // A missing '(' (-1) or one at position 0 (no keyword) throws WrongKeyword.
            int index = s.IndexOf('(');

            if (index <= 0)
                IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.WrongKeyword);

            string keyw = s.Substring(0, index);

            // The underscore is stripped before the keyword match, so "_ix" is read as "ix".
            if (keyw.StartsWith("_"))
            {
                id.CreateBeforePopulate = true;
                keyw = keyw.SmartSubString(1);
            }

            // Keywords match without regard to case: ix is plain, ux, uix and ukc are unique, cix
            // is clustered, and cux, cuix and cukc are both. Any other word throws WrongKeyword.
            if (keyw.Equals("ix", StringComparison.InvariantCultureIgnoreCase))
            {
                id.Clustered = false;
                id.Unique = false;
            }
            else if (keyw.Equals("ukc", StringComparison.InvariantCultureIgnoreCase)
                || keyw.Equals("ux", StringComparison.InvariantCultureIgnoreCase)
                || keyw.Equals("uix", StringComparison.InvariantCultureIgnoreCase))
            {
                id.Clustered = false;
                id.Unique = true;
            }
            else if (keyw.Equals("cix", StringComparison.InvariantCultureIgnoreCase))
            {
                id.Clustered = true;
                id.Unique = false;
            }
            else if (keyw.Equals("cukc", StringComparison.InvariantCultureIgnoreCase)
                || keyw.Equals("cux", StringComparison.InvariantCultureIgnoreCase)
                || keyw.Equals("cuix", StringComparison.InvariantCultureIgnoreCase))
            {
                id.Clustered = true;
                id.Unique = true;
            }
            else
                IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.WrongKeyword);

            // Takes the text after "(" and drops one closing ")" if present, so the closing
            // parenthesis may be left off.
            string toParse = s.SmartSubString(index + 1);
            if (toParse.EndsWith(")"))
                toParse = toParse.SmartSubString(0, toParse.Length - 1);

            bool tookTheName = true;

            // Splits on every comma; fewer than two pieces, e.g. "ix(N)", means there is no field
            // after the name, and the parse throws.
            string[] names = toParse.Split(new char[] { ',' });

            if (names.Length < 2)
                IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.AtLeastIndexNamePlusOneFieldNameExpected);

            id.Fields = new List<string>();
            id.IncludedFields = new List<string>();

            // theFields starts as the key list and is switched to IncludedFields by "$i".
            // setAllFields spans both lists, so a name may appear only once across them, compared
            // without case: "A" and "a" clash.
            IList<string> theFields = id.Fields;
            HashSet<string> setAllFields = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (string fieldName in names)
            {
                if (tookTheName)
                {
                    tookTheName = false;

                    // The first piece is the index name; it is trimmed and passed through
                    // RemoveDelimiterIfNeeded with '"', and an empty result throws EmptyIndexName.
                    string name = fieldName.Trim().RemoveDelimiterIfNeeded('"');

                    if (string.IsNullOrEmpty(name))
                        IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.EmptyIndexName);

                    id.Name = name;
                }
                else
                {
                    string name = fieldName.Trim().RemoveDelimiterIfNeeded('"');

                    if (string.IsNullOrEmpty(name))
                        IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.EmptyFieldName);

                    if (setAllFields.Contains(name))
                        IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.DuplicateFieldName);

                    // The "$i" marker itself is not stored. At least one key field must come
                    // before it, so "ix(N,$i,C)" throws.
                    if (name.Equals("$i", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (setAllFields.Count < 1)
                            IndexDefinitionException.Throw(s, IndexDefinitionExceptionType.AtLeastOneFieldNameExpectedBeforeDollarI);

                        theFields = id.IncludedFields;
                        continue;
                    }

                    theFields.Add(name);
                    setAllFields.Add(name);
                }
            }

            return id;
        }

        public bool Clustered {
            get;
            set;
        }

        public bool Unique {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public IList<string> Fields {
            get;
            set;
        }

        public IList<string> IncludedFields {
            get;
            set;
        }

        public bool CreateBeforePopulate {
            get;
            set;
        }

        /// <summary>
        /// Builds CREATE [UNIQUE] [CLUSTERED] INDEX name ON tablePath(fields) [INCLUDE (fields)].
        /// The name and each field go through AddDelimiter, but tablePath is appended as given, so
        /// the caller supplies it ready for SQL. The INCLUDE part is left out when IncludedFields
        /// is empty. For the parse example this gives CREATE UNIQUE CLUSTERED INDEX with PK_T on A
        /// and B, and C in the INCLUDE list.
        /// </summary>
        public string ToSql(string tablePath)
        {
            StringBuilder sb = new StringBuilder("CREATE ");

            if (this.Unique)
                sb.Append("UNIQUE ");

            if (this.Clustered)
                sb.Append("CLUSTERED ");

            sb.Append("INDEX ");
            sb.Append(this.Name.AddDelimiter());

            sb.Append(" ON ");

            sb.Append(tablePath);

            sb.Append("(");

            bool bFirst = true;

            foreach (string field in this.Fields)
            {
                if (bFirst) bFirst = false;
                else sb.Append(",");

                sb.Append(field.AddDelimiter());
            }

            sb.Append(")");

            if (this.IncludedFields.Count > 0)
            {
                sb.Append(" INCLUDE (");

                bFirst = true;

                foreach (string field in this.IncludedFields)
                {
                    if (bFirst) bFirst = false;
                    else sb.Append(",");

                    sb.Append(field.AddDelimiter());
                }

                sb.Append(")");
            }

            string s = sb.ToString();

            return s;
        }


        /// <summary>
        /// Writes the form FromString reads: "C" when clustered, then "UKC(" or "IX(", the name,
        /// the key fields and, when there are included fields, ",$i" followed by them. The parse
        /// example prints as "CUKC(PK_T,A,B,$i,C)", which reads back as a clustered unique index
        /// with the same name and fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (this.Clustered)
                sb.Append("C");

            if (this.Unique)
                sb.Append("UKC(");
            else
                sb.Append("IX(");

            sb.Append(this.Name);
            sb.Append(",");

            bool bFirst = true;

            foreach (string field in this.Fields)
            {
                if (bFirst) bFirst = false;
                else sb.Append(",");

                sb.Append(field);
            }


            if (this.IncludedFields.Count > 0)
            {
                sb.Append(",$i");

                foreach (string field in this.IncludedFields)
                {
                    sb.Append(",");
                    sb.Append(field);
                }
            }

            sb.Append(")");

            string s = sb.ToString();

            return s;
        }
    }

    public class IndexesDefinition : IIndexesDefinition
    {
        public IndexesDefinition()
        {

        }

        /// <summary>
        /// Splits on ';' and drops empty pieces, so a trailing ';' as written by ToString is
        /// accepted and an empty string yields an empty list.
        /// </summary>
        public static IndexesDefinition FromString(string s)
        {
            IndexesDefinition idef = new IndexesDefinition();

            string[] sIndexes = s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            List<IIndexDefinition> indexes = new List<IIndexDefinition>();

            HashSet<string> setAllIndexes = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            IIndexDefinition theClusteredIndex = null;

            foreach (string sIndex in sIndexes)
            {
                IIndexDefinition index = IndexDefinition.FromString(sIndex);

                // Only one clustered index is allowed; a second one throws
                // ClusteredIndexAlreadyDefined, naming both indexes.
                if (index.Clustered)
                {
                    if (theClusteredIndex != null)
                        IndexDefinitionException.Throw(theClusteredIndex.Name + ", " + index.Name, IndexDefinitionExceptionType.ClusteredIndexAlreadyDefined);

                    theClusteredIndex = index;
                }

                // Index names must differ regardless of case.
                if (setAllIndexes.Contains(index.Name))
                    IndexDefinitionException.Throw(index.Name, IndexDefinitionExceptionType.DuplicateIndexName);

                setAllIndexes.Add(index.Name);

                indexes.Add(IndexDefinition.FromString(sIndex));
            }

            idef.Indexes = indexes;

            return idef;
        }

        /// <summary>
        /// Set only by FromString.
        /// </summary>
        public IList<IIndexDefinition> Indexes {
            get; private set;
        }

        /// <summary>
        /// Returns one CREATE INDEX statement per definition, in the order they were parsed.
        /// </summary>
        public IList<string> ToSql(string tablePath)
        {
            List<string> ld = new List<string>();

            foreach (IIndexDefinition ti in this.Indexes)
                ld.Add(ti.ToSql(tablePath));

            return ld;
        }

        /// <summary>
        /// Appends each index's ToString followed by ';'. For example, "IX(A,X);CUKC(B,Y);" splits
        /// back through FromString into the same two entries.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (IIndexDefinition index in this.Indexes)
            {
                sb.Append(index.ToString());
                sb.Append(";");
            }

            string s = sb.ToString();

            return s;
        }
    }
}
