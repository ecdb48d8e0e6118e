/*
 * Wraps an ERPConnect query and keeps a copy of its field definitions from before any execution
 * alongside the live query. The first Execute pairs each field name seen before execution with the
 * name at the same position afterwards. It then copies the post-execution descriptions onto the
 * copied fields once, and ColumnsBrowser caches OriginalFields only after that copy. The remaining
 * members pass straight through to the wrapped query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using ERPConnect;
using ERPConnect.Queries;

using ZalviRo.dordelix.Collections;

namespace ZalviRo.Sap.Client.Data.Queries
	{
	public class Query
		{
		ERPConnect.Queries.Query query;
		IDictionaryRO<string, string> mapFieldsNameToFieldsNameAfterExecution = null;
		ERPConnect.Queries.QueryFieldCollection originalFields;
		bool originalFieldsCommentUpdated = false;

		public Query(ERPConnect.Queries.Query query)
			{
			this.query = query;
			// New QueryField objects are built from the name, ABAP type, length, decimals and
			// description, so later changes to the live field objects do not reach these copies.
			originalFields = new QueryFieldCollection();

			storeOriginalFields();
			}

		public void Execute()
			{
			string[] fieldsNamesBeforeExecution = null;
			// Names are captured only until the map exists; later executions skip the mapping.
			if (mapFieldsNameToFieldsNameAfterExecution == null)
				{
				fieldsNamesBeforeExecution = new string[query.Fields.Count];
				for (int i = 0; i < query.Fields.Count; i++)
					fieldsNamesBeforeExecution[i] = query.Fields[i].Name;
				}
			query.Execute();

			if (mapFieldsNameToFieldsNameAfterExecution == null)
				{
				// Fewer fields after execution than before is reported as a query and InfoSet
				// inconsistency; extra fields are left out of the map.
				if (query.Fields.Count < fieldsNamesBeforeExecution.Count())
					throw new ZalviRoSapClientDataException("The number of returned fields is less than the number of fields in query [" + query.UserGroup + "/" + query.Name + "]. There may be a difference between the Query and Infoset or a field in the Infoset may contain invalid characters.", ZalviRoSapClientDataExceptionEnum.QueryAndInfoSetInconsistency);
				Dictionary<string, string> mapFields = new Dictionary<string, string>();
				for (int i = 0; i < fieldsNamesBeforeExecution.Count(); i++)
					mapFields[fieldsNamesBeforeExecution[i]] = query.Fields[i].Name;
				mapFieldsNameToFieldsNameAfterExecution = new IDictionaryROImpl<string, string>(mapFields);
				}

			updateOriginalFieldsComment();
			}

		private void storeOriginalFields()
			{
			foreach (ERPConnect.Queries.QueryField x in query.Fields)
				originalFields.Add(new ERPConnect.Queries.QueryField(x.Name, x.ABAPType, x.Length, x.Decimals, x.Description));
			}

		private void updateOriginalFieldsComment()
			{
			if (originalFieldsCommentUpdated)
				return;

			// A lookup that throws for either name skips that field and leaves its description
			// unchanged; the flag is set whatever happens.
			foreach (var m in mapFieldsNameToFieldsNameAfterExecution)
				try
					{
					string description = query.Fields[m.Value].Description;
					originalFields[m.Key].Description = description;
					}
				catch
					{
					}
			originalFieldsCommentUpdated = true;
			}

		//------------------------------------------------------------------------------------------

		public bool OriginalFieldsCommentUpdated => originalFieldsCommentUpdated;

		public QueryFieldCollection OriginalFields => originalFields;
		public ERPConnect.Queries.QueryFieldCollection Fields => query.Fields;


		//------------------------------------------------------------------------------------------
		public ERPConnect.Queries.QuerySelectionParameterCollection SelectionParameters => query.SelectionParameters;
		public int MaxRows { get { return query.MaxRows; } set { query.MaxRows = value; } }
		public string Variant { get { return query.Variant; } set { query.Variant = value; } }
		public System.Data.DataTable Result => query.Result;

		public IDictionaryRO<string,string> MapFieldsNameToFieldsNameAfterExecution => mapFieldsNameToFieldsNameAfterExecution;
		}
	}
