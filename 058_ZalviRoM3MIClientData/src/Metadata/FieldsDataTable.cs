using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalviRo.M3.MI.Client.Data.Metadata {
	public class FieldsDataTable:SchemaDataTable {
		/// <summary>
		/// A null inputFields asks for both input and output fields, true only input, false only
		/// output.
		/// </summary>
		public static FieldsDataTable GetSchema(IConnectionProvider connectionProvider,string MINM,string TRNM,bool? inputFields,int maxRec=0) {
			var mapParamValues=new List<IDictionary<string,string>>();
			if(!inputFields.HasValue||inputFields.Value) {
				mapParamValues.Add(new Dictionary<string,string> { { "MINM",MINM },{ "TRNM",TRNM },{ "TRTP","I" } });
			}
			if(!inputFields.HasValue||!inputFields.Value) {
				mapParamValues.Add(new Dictionary<string,string> { { "MINM",MINM },{ "TRNM",TRNM },{ "TRTP","O" } });
			}
			return GetSchema<FieldsDataTable>(connectionProvider,"LstFields",mapParamValues.ToArray(),maxRec);
		}

		public static FieldsDataTable GetSchema(IConnectionProvider connectionProvider,string MINM,string TRNM,int maxRec=0) {
			return GetSchema(connectionProvider,MINM,TRNM,default(bool?),maxRec);
		}

		/// <summary>
		/// When two rows share the same FLNM (e.g. a name present in both input and output fields),
		/// the comment of the first row is kept.
		/// </summary>
		public static IDictionary<string,string> BuildFieldCommentsDictionary(DataTable fieldsTable) {
			return fieldsTable.AsEnumerable().Select(data => new { FLNM=data.Field<string>("FLNM"),FLDS=data.Field<string>("FLDS") }).GroupBy(t => t.FLNM).ToDictionary(g => g.Key,g => g.First().FLDS);
		}


		public IDictionary<string,string> BuildFieldCommentsDictionary() {
			return BuildFieldCommentsDictionary(this); // Makes "this" a System.Data.DataTable and reuses that implementation.
		}
	}
}
