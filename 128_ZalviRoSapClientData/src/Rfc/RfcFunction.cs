/*
 * Wraps an ERPConnect.RFCFunction and, once in the constructor, sorts its import and changing
 * parameters into structures and tables. Each group is kept both as an ordered list and as a
 * name-keyed dictionary. The first structure among the imports is also remembered separately.
 * Parameters added to the function after construction are not reflected, since the collections are
 * never rebuilt.
 */
using System.Collections.Generic;
using ERPConnect;

namespace ZalviRo.Sap.Client.Data.Rfc
{
    /// <summary>
    /// Wrapper-Class for internal use.
    /// </summary>
    public class RFCFunction {
        private ERPConnect.RFCFunction function;
        /// <summary>
        /// Stays null when no import parameter is a non-table structure; changing parameters are
        /// never considered for it.
        /// </summary>
        private RFCParameter structureToUseAsReturnValueForRFC = null;
        private List<RFCParameter> allImportedOrChangedStructures = new List<RFCParameter>();
        /// <summary>
        /// Keyed by parameter Name through the indexer, so a later parameter of the same name
        /// replaces an earlier one. A name used by both an import and a changing maps to the
        /// changing one, while the list holds both.
        /// </summary>
        private Dictionary<string, RFCParameter> mapNameToImportedOrChangedStructure = new Dictionary<string, RFCParameter>();
        private List<RFCParameter> allImportedOrChangedTables = new List<RFCParameter>();
        private Dictionary<string, RFCParameter> mapNameImportedOrChangedTables = new Dictionary<string, RFCParameter>();

        public RFCFunction(ERPConnect.RFCFunction function) {
            this.function = function;
            updateStructuresList();
            updateTablesList();
        }

        public ERPConnect.RFCFunction Function {
            get { return this.function; }
        }

        public RFCParameter StructureToUseAsReturnValueForRFC {
            get {
                return this.structureToUseAsReturnValueForRFC;
            }
        }
        
        /// <summary>
        /// These properties return the live internal collections, so changes made through them
        /// affect this object.
        /// </summary>
        public IList<RFCParameter> AllImportedOrChangedStructures {
            get { return allImportedOrChangedStructures; }
        }
        
        public IDictionary<string, RFCParameter> MapNameToImportedOrChangedStructure {
            get { return mapNameToImportedOrChangedStructure; }
        }
        
        public IList<RFCParameter> AllImportedOrChangedTables {
            get { return allImportedOrChangedTables; }
        }
        
        public IDictionary<string, RFCParameter> MapNameImportedOrChangedTables {
            get { return mapNameImportedOrChangedTables; }
        }
        
        private void updateStructuresList() {
            foreach (RFCParameter i in this.function.Imports) {
                // A parameter that reports both structure and table is treated only as a table, so
                // it never lands in both groupings.
                if (i.IsStructure() && !i.IsTable()) {
                    if (this.structureToUseAsReturnValueForRFC == null) {
                        this.structureToUseAsReturnValueForRFC = i;
                    }
                    this.allImportedOrChangedStructures.Add(i);
                    this.mapNameToImportedOrChangedStructure[i.Name] = i;
                }
            }
            
            foreach (RFCParameter i in this.function.Changings) {
                if (i.IsStructure() && !i.IsTable()) {
                    this.allImportedOrChangedStructures.Add(i);
                    this.mapNameToImportedOrChangedStructure[i.Name] = i;
                }
            }
        }
        
        private void updateTablesList() {
            foreach (RFCParameter i in this.function.Imports) {
                if (i.IsTable()) {
                    this.allImportedOrChangedTables.Add(i);
                    this.mapNameImportedOrChangedTables[i.Name] = i;
                }
            }
            
            foreach (RFCParameter i in this.function.Changings) {
                if (i.IsTable()) {
                    this.allImportedOrChangedTables.Add(i);
                    this.mapNameImportedOrChangedTables[i.Name] = i;
                }
            }
        }
    }
}
