/*
 * Turns an object graph into a DataSet by reflection. GenerateDataSet resets the per-run state and
 * calls parseObject on the root. parseObject writes each value's readable data with
 * ObjectToDataTable or ArrayToDataTable, then recurses into properties whose types
 * Helper.IsTypeReadable rejects, giving each a child table named with BuildName and a DataRelation
 * from the parent's id column. Collections are first turned into a typed Array, and arrays of
 * collections go through an index table. Id managers per table name, a by-reference set of parsed
 * objects, a per-type counter for null values and the nesting level live in fields and are rebuilt
 * on each GenerateDataSet call. A non-collection object met again is not parsed twice; the table
 * first made for it is copied when one was recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Collections;

using ZalviRo.dordelix.Misc;
using ZalviRo.Data.Objects;
using ZalviRo.dordelix.Collections;
using ZalviRo.Data.DataColumnExtendedProperties;


namespace ZalviRo.Data
{
	public class ObjectToDataSet : IObjectToDataSet
    {
        #region Nested datatypes
        /// <summary>
        /// Options for one parseObject call, combined with bitwise OR; Default (0) runs every step:
        /// build the table of readable values, handle nested collections, mark the object parsed
        /// after its table, then recurse into non-readable properties.
        /// </summary>
        [Flags]
        public enum ParseBehavior
		{
			Default = 0,
			AddObjectToParsedObjectImmediately = 0x1,   // obj is added to already parsed object before generating real data table from object
			DontAddObjectToParsedObject = 0x2,          // object is not added to already parsed object
			/// <summary>
			/// Skips building the table of readable values, so parseObject returns no table; used
			/// when the row already exists and only nested properties remain to be parsed.
			/// </summary>
			DontParseReadableProperties = 0x4,
			DontParseNonReadableProperties = 0x8,        // if object has a property who has a type that is not readable, no parse
			DontParseArrayElementInArray = 0x10,         // if parameter given is an array and this array as other array as element, we dont parse this element
			/// <summary>
			/// Makes the nested pass use the caller's parentDT and idParent instead of the table
			/// just built and the id manager's last id; idParent must then be non-null, since its
			/// Value is read.
			/// </summary>
			UseParentIdParameterToParseNonReadableProperties = 0x20,

		}
		/// <summary>
		/// Hands out one IdManager per table name, creating it on first request, so every call that
		/// writes to the same table name draws ids from the same sequence.
		/// </summary>
		internal class IdManagersHolder : Dictionary<string, IdManager>
		{
			public IdManager GetIdManager(string name)
			{
				if (ContainsKey(name))
				{
					return this[name];
				}
				IdManager newIdManager = new IdManager();
				this[name] = newIdManager;
				return newIdManager;
			}
		}
		/// <summary>
		/// Tracks recursion depth for a using block: the constructor raises the owner's level and
		/// Dispose lowers it. It throws once level exceeds MaxParseDepthBeforeOverFlow + 1; with
		/// the default of 50 that means on reaching 52, while the parse methods already return
		/// quietly at 51 because MaxParseDepth is also 50.
		/// </summary>
		internal class IncrementDecrementLevel : IDisposable
		{
			ObjectToDataSet o;
			public IncrementDecrementLevel(ObjectToDataSet o){
				this.o = o;
				o.level++;
				if (o.level > o.MaxParseDepthBeforeOverFlow+1)
				{
					throw new Exception("stack overflow");
				}
			}
			public virtual void Dispose()
			{
				o.level--;
			}
		}
		/// <summary>
		/// Makes the base dictionary's Add and Has callable from this class; HasOrAdd stays
		/// private.
		/// </summary>
		internal class MYNonWritableObjectDictionary: NonWritableObjectDictionary
		{

			public MYNonWritableObjectDictionary()
			{
			}
			public void Add(object o)
			{
				base.Add(o);
			}
			public bool Has(object o)
			{
				return base.Has(o);
			}
			private bool HasOrAdd(object o)
			{
				return base.HasOrAdd(o); // not used and should remain private
			}

		}
		/// <summary>
		/// Counts how many times each key was added without a matching Remove. Add returns the new
		/// count, 1 on first add; Remove returns the count left and drops the key at 0. Remove on
		/// an absent key throws KeyNotFoundException from the dictionary indexer, so each Remove
		/// must follow an Add.
		/// </summary>
		internal class ReferenceCounter<T>
		{
			Dictionary<T, int> map = new Dictionary<T, int> ();
			public bool Has(T data)
			{
				return map.ContainsKey(data);
			}
			public int Add(T data)
			{
				int count;
				if ( Has(data)){
					count = map [data] + 1;
				}
				else
				{
					count = 1;
				}
				map[data] = count;
				return count;
			}
			public int Remove(T data)
			{
				int count = map [data];
				count--;
				if (count == 0) {
					map.Remove (data);
				}
				return count;
			}
		}
		/// <summary>
		/// Guards recursion through null values: for a null obj it notes whether the type is
		/// already being parsed as null (Had), counts the type, and Dispose uncounts it. For a type
		/// Node with a Node property, parsing a null Node reaches its null Node property, finds
		/// Node counted, Had is true and the caller skips it, so a self-referencing type stops
		/// after one level. For a non-null obj nothing is counted and Had is false.
		/// </summary>
		internal class AddRemoveTypeInReferenceCounterIfObjIsNull : IDisposable
		{
			bool hadType = false;
			Type addedType;
			ReferenceCounter<Type> refCounter;
			public AddRemoveTypeInReferenceCounterIfObjIsNull(ReferenceCounter<Type> refCounter, Type type, object obj)
			{
				this.refCounter = refCounter;
				if (obj == null) {
					if (this.refCounter.Has (type)) {
						hadType = true;
					}
					add (type, obj);
					addedType = type;
				}
			}
			public bool Had()
			{
				return hadType;
			}
			private int add(Type type, object obj)
			{
				int count = 0;
				if (obj == null)
				{
					count = refCounter.Add (type);
					addedType = type;
				}
				return count;
			}
			#region IDisposable Members

			public virtual void Dispose()
			{
				// addedType is set only for a null obj, so Dispose changes the counter only when
				// the constructor added to it.
				if (null != addedType) {
					refCounter.Remove (addedType);
				}
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// Joins a parent name and a child name with '.' through Helper.BuildPath; the result names
		/// the table of a nested property and is also its key in idManagersHolder.
		/// </summary>
		public static string BuildName(string parentName, string name)
		{
            return Helper.BuildPath(parentName,name,'.');
		}
		public static string[] SplitPath(string path)
		{
            return Helper.SplitPath(path, '.','"');
		}
		#region Ctor
		/// <summary>
		/// The root table name is given; both depth limits start at 50 and no IUpdateDataColumn is
		/// set.
		/// </summary>
		public ObjectToDataSet(string name, Type objType)
		{
			firstTableName = name;
			this.objType = objType;
			MaxParseDepthBeforeOverFlow = MaxParseDepth = 50;
            IUpdateDataColumn = null;
        }
		/// <summary>
		/// Same as the other constructor, with the root table named after objType.Name.
		/// </summary>
		public ObjectToDataSet(Type objType)
		{
			firstTableName = objType.Name;
			this.objType = objType;
			MaxParseDepthBeforeOverFlow = MaxParseDepth = 50;
            IUpdateDataColumn = null;
		}
		#endregion
		#region Private
		/// <summary>
		/// Reuses the table first made for an already parsed obj: Copy clones schema and rows and
		/// the copy is renamed. If column 1's name holds the id marker, it is taken as the parent
		/// id column, renamed to parentDT's id name and set to parentId on every row; otherwise
		/// parentDT is dropped so no relation is made. addOrUpdateDataTable then merges the copy
		/// into a same-named table or adds it. Nothing happens when obj has no recorded table.
		/// </summary>
		private void createCopyOfExistingTable(DataSet ds, Type objType, object obj, string newTableName, int? parentId, IdManager idManager, DataTable parentDT)
		{
			if (!mapObj2DataTable.ContainsKey(obj))
			{
				return;
			}
			DataTable existingDt = mapObj2DataTable[obj];
			DataTable newDT = existingDt.Copy();
			newDT.TableName = newTableName;
			string newParantIdName = Helper.BuildIdName(parentDT.TableName);
            if (newDT.Columns[1].ColumnName.Contains(Helper.IdSeparator + Helper.IdLiteral + Helper.IdRightDelimitor))
            {
                newDT.Columns[1].ColumnName = newParantIdName;
                foreach (DataRow dr in newDT.Rows)
                {
                    dr[1] = parentId;
                }                
            }
            else
            {
                parentDT = null;
            }
            newDT = addOrUpdateDataTable (ds, parentDT, newDT, newParantIdName, objType, obj);
		}
		/// <summary>
		/// Recurses into the properties of objType whose types Helper.IsTypeReadable rejects: each
		/// gets a child table named BuildName(parentName, property name), with its parent id column
		/// built from parentName, parent id idParent and parentDT as parent table. It takes its own
		/// level step, so each object nesting costs two levels together with parseObject.
		/// </summary>
		private void parseNonReadableObjectProperties(DataSet ds, string parentName, Type objType, object obj, int idParent, DataTable parentDT)
		{
			using (new IncrementDecrementLevel(this)) {
				if (level > MaxParseDepth) {
					return;
				}
				PropertyInfo[] properties = objType.GetProperties ();
				List<PropertyInfo> propertiesToSerialize = new List<PropertyInfo> ();
				foreach (PropertyInfo prop in properties) {
					if (!dordelix.Misc.Helper.IsTypeReadable (prop.PropertyType)) {
						propertiesToSerialize.Add (prop);
					}
				}
                TypeAndSubTypes typeAndSubTypesInfo = typesInfosHolder.AddOrFind(objType);
				foreach (PropertyInfo propInfo in propertiesToSerialize) {
                    typeAndSubTypesInfo.SubTypes.Add(propInfo.Name, propInfo.PropertyType);
					Type propInfoType = dordelix.Misc.Helper.GetUnderlyingType (propInfo.PropertyType);
					if (!dordelix.Misc.Helper.IsTypeReadable (propInfoType) && propInfo.CanRead == true) {
						object propValue = null;
						// With a null obj only the schema is built and propValue stays null; a
						// getter that throws also leaves it null.
						if (obj != null) {
							try {
								propValue = propInfo.GetValue (obj, null);
							} catch (Exception) {
							}
						}
						// Null values are always parsed, which builds the child schema, and
						// parseObject's null-type counter ends recursion there; a value already
						// parsed gets a copy of its table instead.
						if (!alreadyParsedObjects.Has (propValue) || null == propValue) {
							string propName = propInfo.Name;
							string newName = BuildName (parentName, propName);
							string newIdParentName = Helper.BuildIdName (parentName);
							parseObject (ds, newName, propInfoType, propValue, newIdParentName, idParent, parentDT);
							alreadyParsedObjects.Add (propValue);
						} else {
							string propName = propInfo.Name;
							string newName = BuildName (parentName, propName);
							IdManager idManager = idManagersHolder.GetIdManager (newName);

							// The copy is keyed by propValue, the child already parsed, and not by
							// obj, the owner of the property. It only happens when that child
							// already has a table in mapObj2DataTable.
							createCopyOfExistingTable (ds, propInfoType, propValue, newName, idParent, idManager, parentDT);
						}
					}
				}
			}
		}
		/// <summary>
		/// For an array whose element type is not readable, builds child tables for every
		/// non-readable, non-indexed element property in two passes. Pass one makes or extends each
		/// property's table of readable values for every element and records the id each element's
		/// row gets. Pass two parses only the nested properties of each value, attached to the
		/// recorded row. So every property table has its rows before any deeper table is built.
		/// </summary>
		private void parseNonReadableArrayElements(DataSet ds, string parentName, Type objType, object obj, int idParentArray, DataTable parentDT)
		{
			using (new IncrementDecrementLevel(this)) {
				if (level > MaxParseDepth) {
					return;
				}
				Type arrayElementType = objType.GetElementType();
				if (!dordelix.Misc.Helper.IsTypeReadable(arrayElementType)) {
					List<PropertyInfo> propertiesToSerialize = new List<PropertyInfo>();
					PropertyInfo[] properties = arrayElementType.GetProperties();
					TypeAndSubTypes typeAndSubTypesInfo = typesInfosHolder.AddOrFind(arrayElementType);
					foreach (PropertyInfo prop in properties) {
						// Every property is recorded in the type info, readable or not; only the
						// non-readable ones are kept for parsing.
						typeAndSubTypesInfo.SubTypes.Add(prop.Name, prop.PropertyType);
						// indexed properties are not parsed
						if (!dordelix.Misc.Helper.IsTypeReadable(prop.PropertyType) && prop.GetIndexParameters().Length < 1) {
							propertiesToSerialize.Add(prop);
						}
					}

					Array array = (Array)obj;

					// Per property: the expected table name and the table pass one produced; per
					// property and element index: the id of the row pass one inserted.
					Dictionary<string, string> mapPropName2HypotheticalTableName = new Dictionary<string, string>();
					Dictionary<string, DataTable> mapPropName2DataTable = new Dictionary<string, DataTable>();
					Dictionary<PropNameAndIndexKey, int> mapPropName2LastIdInserted = new Dictionary<PropNameAndIndexKey, int>(new PropNameAndIndexKey());
					foreach (PropertyInfo propInfo in propertiesToSerialize) {
						// The parent id starts at idParentArray and moves on by IdManager.NextId
						// per element, so element 0 points at idParentArray, element 1 at the next
						// id, and so on.
						int localIdParentArray = idParentArray;
						string newName = BuildName(parentName, propInfo.Name);
						string newIdParentName = Helper.BuildIdName(parentName);
						string hypotheticalTableName = newName;
						// A null array still builds each property's table from one null value, so
						// the schema exists.
						if (null == array) {
							NewlyCreatedDTs created = parseObject(ds, hypotheticalTableName, propInfo.PropertyType, null, newIdParentName, localIdParentArray, ParseBehavior.DontAddObjectToParsedObject | ParseBehavior.DontParseNonReadableProperties, parentDT);
							mapPropName2HypotheticalTableName[propInfo.Name] = hypotheticalTableName;
							mapPropName2DataTable[propInfo.Name] = created.Dt;
						} else {
							int index = -1;
							foreach (object element in array) {
								++index;
								object value = null;
								if (null != element) {
									value = propInfo.GetValue(element, null);
								}
								string name = BuildName(parentName, propInfo.Name);
								PropNameAndIndexKey k = new PropNameAndIndexKey() { Name = propInfo.Name, Index = index };
								// Predicts the id the element's row will get: the next id after
								// the table's last one when the table exists, else 1 for a table
								// not yet made. Pass two uses it as parent id, so it holds only if
								// the row takes exactly that id.
								if (ds.Tables.Contains(name)) {
									IdManager idManager = idManagersHolder.GetIdManager(name);
									int nextId = IdManager.NextId(idManager.LastId);
									mapPropName2LastIdInserted[k] = nextId;
								} else {
									mapPropName2LastIdInserted[k] = 1;
								}
								NewlyCreatedDTs created = parseObject(ds, hypotheticalTableName, propInfo.PropertyType, value, newIdParentName, localIdParentArray, ParseBehavior.DontAddObjectToParsedObject | ParseBehavior.DontParseNonReadableProperties, parentDT);
								mapPropName2HypotheticalTableName[propInfo.Name] = hypotheticalTableName;
								mapPropName2DataTable[propInfo.Name] = created.Dt;
								localIdParentArray = IdManager.NextId(localIdParentArray);
							}
						}
						// A property of an empty array gets no table in pass one; storing null
						// lets pass two look the table up by name.
						if (!mapPropName2DataTable.ContainsKey(propInfo.Name)) {
							mapPropName2HypotheticalTableName[propInfo.Name] = hypotheticalTableName;
							mapPropName2DataTable[propInfo.Name] = null;
						}
					}
					foreach (PropertyInfo propInfo in propertiesToSerialize) {
						DataTable dt = mapPropName2DataTable[propInfo.Name];
						// No table came back from pass one, e.g. past the depth limit; fall back
						// to a table of that name already in the DataSet.
						if (null == dt) {
							string hypotheticalTableName = mapPropName2HypotheticalTableName[propInfo.Name];
							if (ds.Tables.Contains(hypotheticalTableName)) {
								dt = ds.Tables[hypotheticalTableName];
							}
						}
						if (dt != null) {
							string newName_;
							string newIdParentName = Helper.BuildIdName(newName_ = dt.TableName);
							if (null == array) {
								int localIdParentArray = idParentArray;
								parseObject(ds, newName_, propInfo.PropertyType, null, newIdParentName, localIdParentArray, ParseBehavior.AddObjectToParsedObjectImmediately | ParseBehavior.DontParseReadableProperties | ParseBehavior.UseParentIdParameterToParseNonReadableProperties, dt);
							} else {
								int index = -1;
								foreach (object element in array) {
									++index;
									object value = null;
									if (null != element) {
										value = propInfo.GetValue(element, null);
									}
									PropNameAndIndexKey k = new PropNameAndIndexKey() { Name = propInfo.Name, Index = index };
									// The id recorded in pass one for this property and element,
									// so nested tables hang off that element's row.
									int localIdParentArray = mapPropName2LastIdInserted[k];
									parseObject(ds, newName_, propInfo.PropertyType, value, newIdParentName, localIdParentArray, ParseBehavior.AddObjectToParsedObjectImmediately | ParseBehavior.DontParseReadableProperties | ParseBehavior.UseParentIdParameterToParseNonReadableProperties, dt);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Puts a freshly generated table into the DataSet. The first table seen for a type is
		/// kept, row-free and without foreign-key constraints, as that type's reference table, and
		/// the first type seen for a table name is recorded. If a same-named table exists, rows are
		/// merged into it by the id in column 0; otherwise the table is added, remembered for its
		/// object, keyed on column 0 and related to parentDT. Returns the table now in the DataSet.
		/// </summary>
		private DataTable addOrUpdateDataTable(DataSet ds, DataTable parentDT, DataTable dt, string idParentName, Type objType, object objectForWhichDtWasCreated)
		{
			if (!mapType2ReferenceDataTable.ContainsKey(objType))
			{
				DataTable clonedDt = dt.Clone();
				Helper.RemoveForeignKeyConstraints(clonedDt);
				mapType2ReferenceDataTable[objType] = clonedDt;
			}
			if (!mapTableName2Type.ContainsKey(dt.TableName))
			{
				mapTableName2Type[dt.TableName] = objType;
			}
			DataTable newDT = null;
			if (ds.Tables.Contains(dt.TableName))
			{
				DataTable dt1 = ds.Tables[dt.TableName];
				newDT = dt1;
				// Merging finds rows by primary key, so column 0 becomes the key when none is set.
				if (dt1.PrimaryKey.Count() == 0)
				{
					DataColumn[] dcs = { dt1.Columns[0] };
					dt1.PrimaryKey = dcs;

				}
				foreach (DataRow dr in dt.Rows)
				{
					// sometimes 1->* link is done with same object multiple times, so we removed duplicate here
					if ( null == dt1.Rows.Find(dr[0]) ) {
						dt1.ImportRow (dr);
					}

				}

				// dt is left empty; its rows now live in the DataSet's table.
				dt.Rows.Clear();
			}
			else
			{
				newDT = dt;
				// Only a table that becomes a new DataSet table is remembered, and only the first
				// per object, so createCopyOfExistingTable copies that one.
				if ( objectForWhichDtWasCreated != null && !mapObj2DataTable.ContainsKey (objectForWhichDtWasCreated)) {
					mapObj2DataTable [objectForWhichDtWasCreated]=dt;
				}
				if (dt.PrimaryKey.Count() == 0)
				{
					DataColumn[] dcs = {dt.Columns[0]};
					dt.PrimaryKey = dcs;
				}
				ds.Tables.Add(dt);
				if (null != parentDT)
				{
					// A relation is made only for a new table; a merged table keeps the relation
					// from its first add.
					addRelation(ds, parentDT, Helper.IdColumn, dt, idParentName);
				}
			}
			return newDT;
		}
		/// <summary>
		/// Adds a DataRelation named parent_child from the parent's key column to the child's
		/// foreign-key column; a missing column or mismatched column types make DataRelation throw,
		/// and adding it to Relations also creates its unique and foreign-key constraints.
		/// </summary>
		private void addRelation(DataSet ds, DataTable parentDT, string key, DataTable newDT, string foreignKey)
		{
			DataColumn parentColumn = parentDT.Columns[key];
			DataColumn childColumn = newDT.Columns[foreignKey];
			DataRelation relation = new DataRelation(parentDT.TableName + "_" + newDT.TableName, parentColumn, childColumn);
			ds.Relations.Add(relation);
		}
		/// <summary>
		/// Handles an array whose elements are themselves arrays, lists or collections. It builds
		/// an index table holding 0 to length-1 of the array's first dimension, related to
		/// parentDT, then parses each inner collection as a table named from idParentName plus
		/// "value", with the index table as parent. Inner elements already parsed are skipped, and
		/// a null element is skipped while a null of the element type is already being parsed.
		/// </summary>
		private void ManageArrayOfArray(DataSet ds, Array array, Type elementType, string idParentName, int lastIDBeforeMakeDataTableWithReadableProperties,  IdManager idManager, DataTable parentDT)
		{
			if (!dordelix.Misc.Helper.IsTypeReadable(elementType))
			{
				bool isArray = false;
				bool isList = false;
				bool isCollection = false;
				if (dordelix.Misc.Helper.UpdateIsArrayIsListIsCollection(elementType, ref isArray, ref isList, ref isCollection))
				{
					string newParentIdName = "value";
                    string newParentName = BuildName(idParentName, newParentIdName);
                    string name_id = Helper.BuildIdName(parentDT.TableName);
					DataTable newDTMakMtoNRelatonShip = null;
					string tmp = "index";
					String newNameForMan2NIndexArray = BuildName( newParentName, tmp);
					int count = 0;
					if (null != array) {
						count = array.GetLength (0);
					}
					int[] ar = new int[count];
					for (int i = 0; i < count; i++) {
						ar [i] = i;
					}
					string parentTableName = name_id;
					// The index table draws ids from the outer table's IdManager and takes NextId
					// of the id saved before the outer table was built as its parent id.
					ArrayToDataTable indexArrayToDataTable = new ArrayToDataTable(newNameForMan2NIndexArray, ar.GetType(), parentTableName, IdManager.NextId (lastIDBeforeMakeDataTableWithReadableProperties), idManager);
					indexArrayToDataTable.IUpdateDataColumn = this.IUpdateDataColumn;
					DataTable dt = indexArrayToDataTable.GenerateDataTable(ar);
					dt = addOrUpdateDataTable(ds, parentDT, dt,  parentTableName, ar.GetType(), ar);
					newDTMakMtoNRelatonShip = dt;
					// elementId advances before each parse, so the first inner element gets two
					// NextId steps past lastIDBeforeMakeDataTableWithReadableProperties.
					int elementId = IdManager.NextId(lastIDBeforeMakeDataTableWithReadableProperties);

					string newIdParentName = Helper.BuildIdName(newDTMakMtoNRelatonShip.TableName);
					if ( null != array ) {

						foreach (object element in array) {
							if (!alreadyParsedObjects.Has(element) || null == element)
							{
								// We use AddRemoveTypeInReferenceCounterIfObjIsNull in case a Object containing a array of null values has multiple pointers to him.
								// since we serialize an array of null, dont serialize a null object already serialized, it will generate twice the number of row in child table minus 1 
								// (because we do count=1 + count where count is initialized to 0)
								using (AddRemoveTypeInReferenceCounterIfObjIsNull typeCounter = new AddRemoveTypeInReferenceCounterIfObjIsNull (this.alreadyParsedTypesForNullValues, elementType, element)) {
									if (!typeCounter.Had ()) {
										elementId = IdManager.NextId(elementId);

										parseObject (ds, newParentName,        elementType,          element,          newIdParentName,                  elementId, newDTMakMtoNRelatonShip);
                                        alreadyParsedObjects.Add(element);
									}
								}
							}
						}
					} else {
						// With a null array the element type is parsed once with a null value, so
						// the inner table's schema still exists.
						if (!dordelix.Misc.Helper.IsTypeReadable (elementType)) {
							using (AddRemoveTypeInReferenceCounterIfObjIsNull typeCounter = new AddRemoveTypeInReferenceCounterIfObjIsNull (this.alreadyParsedTypesForNullValues, elementType, null)) {
								if (!typeCounter.Had ()) {
									elementId = IdManager.NextId(elementId);
									parseObject (ds, newParentName,        elementType,          null,             name_id,                        elementId, newDTMakMtoNRelatonShip);
                                }
							}
						}
					}
				}
			}
		}
        /// <summary>
        /// Result of parseObject: the table written or merged into, or null when readable
        /// properties were skipped or the depth limit stopped the call.
        /// </summary>
        private class NewlyCreatedDTs {
            public DataTable Dt { get; set; }
        }
		private NewlyCreatedDTs parseObject(DataSet ds, string name, Type objType, object obj, string idParentName, int? idParent, DataTable parentDT)
		{
			return parseObject(ds, name, objType, obj, idParentName, idParent, ParseBehavior.Default,parentDT);
		}

		/// <summary>
		/// Serves both as the key and as its own equality comparer: keys are equal when name and
		/// index match, and the hash adds the two hash codes.
		/// </summary>
		private class PropNameAndIndexKey: IEqualityComparer<PropNameAndIndexKey>
		{
			public string Name { get; set; }
			public int Index { get; set; }

			public bool Equals(PropNameAndIndexKey x, PropNameAndIndexKey y)
			{
				return x.Name == y.Name && x.Index == y.Index;
			}

			public int GetHashCode(PropNameAndIndexKey obj)
			{
				return obj.Name.GetHashCode() + obj.Index.GetHashCode();
			}

		}
		/// <summary>
		/// Parses one value into the DataSet. Collections become a typed Array written with
		/// ArrayToDataTable; nested collections then go to ManageArrayOfArray and non-readable
		/// element properties to parseNonReadableArrayElements. Other objects are written with
		/// ObjectToDataTable and their non-readable properties go to
		/// parseNonReadableObjectProperties, or, if already parsed, their first table is copied.
		/// The ParseBehavior flags switch single steps on or off.
		/// </summary>
		private NewlyCreatedDTs parseObject(DataSet ds, string name, Type objType, object obj, string idParentName, int? idParent, ParseBehavior parseBehavior, DataTable parentDT)
		{

            NewlyCreatedDTs tmp = new NewlyCreatedDTs();
            
            {
                // The type is registered even when the depth check below returns early.
                TypeAndSubTypes typeAndSubTypesInfo = typesInfosHolder.AddOrFind(objType);
            }
            

            using (new IncrementDecrementLevel (this)){
				if (level > maxLevelReached) {
					maxLevelReached = level;
				}
				// Past MaxParseDepth the value is dropped quietly and no table is returned.
				if (level > MaxParseDepth) {
					return tmp;
				}
				IdManager idManager = idManagersHolder.GetIdManager (name);
				DataTable dt = null;
				bool   isArray=false;
				bool   isList=false;
				bool   isCollection=false;

				dordelix.Misc.Helper.UpdateIsArrayIsListIsCollection (objType, ref isArray, ref isList, ref isCollection);
				if (objType.IsArray || isCollection || isList) {
					// A collection already parsed is skipped with no copy; null always passes.
					if (!alreadyParsedObjects.Has (obj) || null == obj) {
						using (AddRemoveTypeInReferenceCounterIfObjIsNull typeCounter = new AddRemoveTypeInReferenceCounterIfObjIsNull (this.alreadyParsedTypesForNullValues, objType, obj)) {
							if (!typeCounter.Had ()) {
								if ((parseBehavior & ParseBehavior.AddObjectToParsedObjectImmediately) == ParseBehavior.AddObjectToParsedObjectImmediately) {
									alreadyParsedObjects.Add (obj);
								}
								int lastIdBeforeMakeDataTableWithReadbleProperties = idManager.LastId;
								Type objTypeToUse = objType;
								object objToUse = obj;
								Array array=null;
								Type elementType=null;


								// For a list or enumerable, objTypeToUse becomes an array type and
								// elementType is filled in.
								objToUse = array=getObjectAsArray (obj, objType, ref objTypeToUse, ref elementType);
								DataTable dtMakeDataTableWithReadbleProperties=null;
								int lastIDBeforeMakeDataTableWithReadableProperties=idManager.LastId;
								if ((parseBehavior & ParseBehavior.DontParseReadableProperties) != ParseBehavior.DontParseReadableProperties) {

									ArrayToDataTable arrayToDataTable = new ArrayToDataTable (name, objTypeToUse, idParentName, idParent, idManager);
									arrayToDataTable.IUpdateDataColumn = this.IUpdateDataColumn;
									dt = arrayToDataTable.GenerateDataTable (objToUse);
									// An empty name falls back to firstTableName.
									if ("" == name)
									{
										dt.TableName = firstTableName;
									}
									dt = addOrUpdateDataTable (ds, parentDT, dt, idParentName, objType, obj);
									dtMakeDataTableWithReadbleProperties=dt;
									tmp.Dt = dt;
								}


								{
									if ((parseBehavior & ParseBehavior.DontParseArrayElementInArray) != ParseBehavior.DontParseArrayElementInArray) {
										ManageArrayOfArray (ds, array, elementType, idParentName,lastIDBeforeMakeDataTableWithReadableProperties,  idManager, dtMakeDataTableWithReadbleProperties);
									}
								}
								if ((parseBehavior & ParseBehavior.DontAddObjectToParsedObject) != ParseBehavior.DontAddObjectToParsedObject) {
									alreadyParsedObjects.Add (obj);
								}

								// Element properties are parsed only when elements are not
								// collections themselves; those went through ManageArrayOfArray.
								if ((parseBehavior & ParseBehavior.DontParseNonReadableProperties) != ParseBehavior.DontParseNonReadableProperties && !dordelix.Misc.Helper.IsArrayOrListOrCollection (elementType)) {
									int localIdParentArray;
									// In pass two of parseNonReadableArrayElements the row already
									// exists in parentDT, so that table and the given id serve as
									// parents.
									if ((parseBehavior & ParseBehavior.UseParentIdParameterToParseNonReadableProperties) == ParseBehavior.UseParentIdParameterToParseNonReadableProperties) {
										dt = parentDT;
										localIdParentArray = idParent.Value;
									} else {
										localIdParentArray = lastIdBeforeMakeDataTableWithReadbleProperties + 1; /* because in make data table, we take an extra id => remove side effect of always taking an iD even for 1->1 unwrapping*/
									}
									parseNonReadableArrayElements (ds, name, objTypeToUse, objToUse, localIdParentArray, dt);
								}
							}
						}
					}
				} else {
					if (!alreadyParsedObjects.Has (obj) || null == obj) {
						using (AddRemoveTypeInReferenceCounterIfObjIsNull typeCounter = new AddRemoveTypeInReferenceCounterIfObjIsNull (this.alreadyParsedTypesForNullValues, objType, obj)) {
							if (!typeCounter.Had ()) {
								if ((parseBehavior & ParseBehavior.AddObjectToParsedObjectImmediately) == ParseBehavior.AddObjectToParsedObjectImmediately) {
									alreadyParsedObjects.Add (obj);
								}
								if ((parseBehavior & ParseBehavior.DontParseReadableProperties) != ParseBehavior.DontParseReadableProperties) {

									ObjectToDataTable objectToDataTable = new ObjectToDataTable (name, objType, idParentName, idParent, idManager);
									objectToDataTable.IUpdateDataColumn = this.IUpdateDataColumn;
									dt = objectToDataTable.GenerateDataTable (obj);
									if ("" == name)
									{
										dt.TableName = firstTableName;
									}
									dt = addOrUpdateDataTable (ds, parentDT, dt, idParentName, objType, obj);
									tmp.Dt=dt;
								}

								if ((parseBehavior & ParseBehavior.DontAddObjectToParsedObject) != ParseBehavior.DontAddObjectToParsedObject) {
									alreadyParsedObjects.Add (obj);
								}

								if ((parseBehavior & ParseBehavior.DontParseNonReadableProperties) != ParseBehavior.DontParseNonReadableProperties) {
									int localIdParent;
									if ((parseBehavior & ParseBehavior.UseParentIdParameterToParseNonReadableProperties) == ParseBehavior.UseParentIdParameterToParseNonReadableProperties) {
										dt = parentDT;
										localIdParent = idParent.Value;
									} else {
										// The manager's last id after the table was built serves
										// as parent id of the nested tables.
										localIdParent = idManager.LastId;
									}
									parseNonReadableObjectProperties (ds, name, objType, obj, localIdParent, dt);
								}
							}
						}
					} else {
						// Already parsed: the table first made for this object is copied under the
						// new name.
						createCopyOfExistingTable (ds, objType, obj, name, idParent, idManager, parentDT);
					}
				}
			}
			return tmp;
		}

		/// <summary>
		/// Turns a collection into an Array and reports its array type and element type. Arrays are
		/// cast, with elementType taken from objTypeToUse, which callers set to objType. Lists go
		/// through Helper.ListToArray. Other enumerables are copied element by element; without a
		/// declared element type the first non-null element's runtime type is used, else string. A
		/// null non-list yields null with string as fallback element type.
		/// </summary>
		private Array getObjectAsArray(object obj, Type objType, ref Type objTypeToUse, ref Type elementType)
		{
			Array objAsArray=null;
			bool isArray=false;
			bool isList = false;
			bool isCollection = false;
			dordelix.Misc.Helper.UpdateIsArrayIsListIsCollection (objType, ref isArray, ref isList, ref isCollection);
			if ( !objType.IsArray ) {
				if (isList) {
					objTypeToUse=dordelix.Misc.Helper.MakeArrayTypeFromListType(objType);
					objAsArray= dordelix.Misc.Helper.ListToArray (obj);
					elementType= objTypeToUse.GetElementType ();
				} else {
					elementType = dordelix.Misc.Helper.TryGetIEnumerableElementType(objType);

					objAsArray = null;
					if (null == obj) {
						if (null == elementType) {
							elementType = typeof(string);
						}
						objTypeToUse = elementType.MakeArrayType();
					} else {
						if (null != elementType) {
							objTypeToUse = elementType.MakeArrayType();
						}
						IEnumerable objAsEnumerable = (IEnumerable)obj;
						List<object> lst = new List<object>();
						System.Collections.IEnumerator ie = objAsEnumerable.GetEnumerator();
						while (ie.MoveNext()) {
							object tmp = ie.Current;

							// With no declared type, elements "x", null, "y" give string from "x"
							// and a string[3] that keeps the null.
							if (null == elementType) {
								if (null != tmp) {
									elementType = tmp.GetType();
									objTypeToUse = elementType.MakeArrayType();
								}
							} else if (null != tmp) {
								// An element that is not null is checked against the element type;
								// a null element is kept as it is.
								Type tmpType = tmp.GetType();
								// A subclass of the element type, or an implementation of it when it
								// is an interface, is allowed; any other type throws.
								if (elementType.IsAssignableFrom(tmpType) == false) {
									// When the type came from a first element of a derived type, a
									// later element of its base type is not assignable and lands
									// here.
									throw new Exception("inconsistent types in collection");
								}

							}
							lst.Add(ie.Current);
						}
						if (null == elementType) {
							elementType = typeof(string);
							objTypeToUse = elementType.MakeArrayType();
						}
						int c = lst.Count;
						objAsArray = Array.CreateInstance(elementType, c);
						for (int i = 0; i < c; i++) {
							objAsArray.SetValue(lst[i], i);
						}
					}
				}
			} else {
				objAsArray = (Array)obj;
				elementType=objTypeToUse.GetElementType();
			}
			return objAsArray;
		}
		#endregion
		#region people
		/// <summary>
		/// Root type parsed by GenerateDataSet.
		/// </summary>
		private System.Type objType;
		private string firstTableName;
		internal IdManagersHolder idManagersHolder;
		// MYNonWritableObjectDictionary is use because it doesn't use equal to find object.
		// we use reference.Equals to find object not obj1==obj2 that is sometime overloaded to compare string, or compare member etc..
		MYNonWritableObjectDictionary alreadyParsedObjects;
		/// <summary>
		/// Types currently being parsed with a null value, counted by
		/// AddRemoveTypeInReferenceCounterIfObjIsNull.
		/// </summary>
		ReferenceCounter<Type> alreadyParsedTypesForNullValues;
		/// <summary>
		/// The first DataSet table made for each object, read by createCopyOfExistingTable; as a
		/// plain Dictionary it finds keys by Equals and GetHashCode, not by reference like
		/// alreadyParsedObjects.
		/// </summary>
		Dictionary<object,DataTable> mapObj2DataTable;
		/// <summary>
		/// Current nesting depth, raised in parseObject and in both nested-property methods.
		/// </summary>
		int level;
		/// <summary>
		/// Per type, a row-free clone of the first table built for it; kept after GenerateDataSet
		/// for GetGeneratedInfos.
		/// </summary>
		MapType2ReferenceDataTable mapType2ReferenceDataTable;
		MapTableName2ReferenceDataTable mapTableName2ReferenceDataTable;
		/// <summary>
		/// Per table name, the type of the first value written to it.
		/// </summary>
		MapTableName2Type mapTableName2Type;
        TypesInfosHolder typesInfosHolder;
		int maxLevelReached; // for debug purpose
		#endregion
		#region Public
		/// <summary>
		/// Resets all per-run state, parses obj from the root with no parent, then drops the
		/// helpers used only while parsing; the type and table maps stay for GetGeneratedInfos and
		/// the properties. Each call starts fresh, so objects seen in an earlier call are parsed
		/// again.
		/// </summary>
		public DataSet GenerateDataSet(object obj)
		{
            idManagersHolder = new IdManagersHolder();
            alreadyParsedObjects = new MYNonWritableObjectDictionary();
            alreadyParsedTypesForNullValues = new ReferenceCounter<Type>();
            mapObj2DataTable = new Dictionary<object, DataTable>();
            level = 0;
            mapType2ReferenceDataTable = new MapType2ReferenceDataTable();
            mapTableName2ReferenceDataTable = new MapTableName2ReferenceDataTable();
            mapTableName2Type = new MapTableName2Type();
            typesInfosHolder = new TypesInfosHolder();
            maxLevelReached = 0;
            DataSet ds = new DataSet();
            parseObject(ds, firstTableName, objType, obj, null, null, null);
            idManagersHolder = null;
            alreadyParsedObjects = null;
            alreadyParsedTypesForNullValues = null;
            mapObj2DataTable = null;
            return ds;
        }

        /// <summary>
        /// Bundles the maps kept from the last GenerateDataSet together with the root name and
        /// type.
        /// </summary>
        public ObjectToDatasetGeneratedInfos GetGeneratedInfos()
		{
			ObjectToDatasetGeneratedInfos tmp = new ObjectToDatasetGeneratedInfos(){
				MapTableName2Type=mapTableName2Type,
                TypesInfosHolder=typesInfosHolder,
				MapType2ReferenceDataTable=mapType2ReferenceDataTable,
				MapTableName2ReferenceDataTable=mapTableName2ReferenceDataTable,
				RootName =firstTableName,
				RootType=objType
			};
			return tmp;
		}
		/// <summary>
		/// Describes an existing DataSet rather than an object: the DataSet name maps to
		/// typeof(DataSet), each table name to its runtime type and a row-free clone, and only
		/// DataTable is registered in the type info.
		/// </summary>
		static public ObjectToDatasetGeneratedInfos GenerateInfosFromDataSet(DataSet ds, string dataSetName)
		{
			ObjectToDatasetGeneratedInfos tmp = new ObjectToDatasetGeneratedInfos ();
			tmp.RootName = dataSetName;
			tmp.RootType = typeof(DataSet);
			tmp.MapType2ReferenceDataTable = new MapType2ReferenceDataTable();
			tmp.MapTableName2ReferenceDataTable = new MapTableName2ReferenceDataTable();
			tmp.MapTableName2Type = new MapTableName2Type();
			tmp.TypesInfosHolder = new TypesInfosHolder();
			tmp.MapTableName2Type [dataSetName] = typeof(DataSet);
			foreach (DataTable dt in ds.Tables) {
				tmp.MapTableName2Type [dt.TableName] = dt.GetType ();
				tmp.MapTableName2ReferenceDataTable [dt.TableName] = dt.Clone ();
			}
            tmp.TypesInfosHolder.AddOrFind(typeof(DataTable));
            return tmp;
		}
		/// <summary>
		/// Deepest level parseObject reached in the last run; every nested property adds two
		/// levels, one for the nested-property step and one for parseObject.
		/// </summary>
		public int MaxLevelReached
		{
			get
			{
				return maxLevelReached;
			}
		}
		public ZalviRo.Data.Objects.MapType2ReferenceDataTable MapType2ReferenceDataTable
		{
			get
			{
				return mapType2ReferenceDataTable;
			}
		}
		public ZalviRo.Data.Objects.MapTableName2Type MapTableName2Type
		{
			get
			{
				return mapTableName2Type;
			}
		}
		public ZalviRo.Data.Objects.TypesInfosHolder TypesInfoHolder
		{
			get
			{
				return typesInfosHolder;

			}
		}
		#region IObjectToDataSet Members

		DataSet IObjectToDataSet.GenerateDataSet(object obj)
		{
			return GenerateDataSet(obj);
		}

		#endregion

		/// <summary>
		/// parseObject and the nested-property methods return without output once level exceeds
		/// this.
		/// </summary>
		public int MaxParseDepth { get; set; }
		/// <summary>
		/// IncrementDecrementLevel throws once level exceeds this plus one; when it is at least
		/// MaxParseDepth it never fires, because parsing stops first.
		/// </summary>
		public int MaxParseDepthBeforeOverFlow { get; set; }

		/// <summary>
		/// Handed to every ArrayToDataTable and ObjectToDataTable created here; null unless set.
		/// </summary>
		public IUpdateDataColumn IUpdateDataColumn { get; set; }
		#endregion Public
	}
}
