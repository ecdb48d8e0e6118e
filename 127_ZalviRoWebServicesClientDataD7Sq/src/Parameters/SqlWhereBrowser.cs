/*
 * Walks a SQL WHERE tree, moving each '=' or IN-list predicate on an argument table's column into
 * TableFieldsAndCriterias and replacing it with a clSQLIgnore cell. For AND and OR,
 * ManageD7SQLCell browses each operand with a new child browser, passes state from the left child
 * to the right, and folds it back into the parent. It rejects OR over different argument fields,
 * AND over one argument field twice, and mixing argument with non-argument criteria under an OR.
 * IN-lists and '[]' columns collect values in a shared store whose placeholder in the right-hand
 * list becomes a JSON array after the outermost Browse.
 */
using ZalviRo.D7Sql;
using ZalviRo.dordelix.Collections;
using ZalviRo.dordelix.Globalization;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Collections.Generic;
using ZalviRo.Data;
using ZalviRo.Web.Services.Client.Invoke;
using System.Linq;
using System.Text;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Parameters
{
    /// <summary>
    /// Each instance holds the state of one subtree walk. AND/OR operands get their own instances,
    /// so flags and maps are copied between them rather than shared; only the value store is
    /// shared.
    /// </summary>
    internal class SqlWhereBrowser : SqlBrowser
    {
        public SqlWhereBrowser()
        {
        }

        /// <summary>
        /// True when some enclosing search condition is an OR. AND children inherit it, so the
        /// argument/non-argument mixing check still applies inside an AND nested under an OR.
        /// </summary>
        private bool rootIsORSearchCondition;
        /// <summary>
        /// True only for the direct operand browsers of an OR. AND children do not inherit it, so
        /// below an AND the AND-mode duplicate rule applies again.
        /// </summary>
        private bool inORSearchCondition;

        /// <summary>
        /// The argument field every OR operand must use. The first argument field seen in OR mode
        /// sets it, and it is handed from the left child to the right child and then to the parent.
        /// </summary>
        CellHolder currentFieldToleratedForOR;

        /// <summary>
        /// Argument fields seen by this browser, keyed by the cell's text; the maps of AND operands
        /// are compared and then folded into the parent.
        /// </summary>
        private Dictionary<string, CellHolder> mapEncounteredFieldsForAND = new Dictionary<string, CellHolder>();

        /// <summary>
        /// Compares the cells' text, so a null on either side counts as different, even two nulls.
        /// </summary>
        private static bool fieldsAreSame(CellHolder cell1, CellHolder cell2)
        {
            if (cell1 == null) return false;
            if (cell2 == null) return false;
            if (cell1.ToString()==cell2.ToString()) return true;
            return false;
        }

        /// <summary>
        /// Skips the check when either cell is null or a null cell, so an OR side that has no
        /// argument field yet passes.
        /// </summary>
        private static void throwIfFieldsAreNotSame(CellHolder cell1, CellHolder cell2)
        {
            if (cell1 == null) return;
            if (cell2 == null) return;
            if (cell1.IsNull() || cell2.IsNull()) return;

            if (!fieldsAreSame(cell1,cell2))
            {
                throw new Exception("Applying OR to different arguments: ["+cell1.ToString()+"] ["+cell2.ToString()+"]");
            }
        }

        /// <summary>
        /// Outside an OR, this rejects reusing the field an OR already constrained; e.g. in (t.a =
        /// 1 OR t.a = 2) AND t.a = 3 the OR's field t.a is handed on to the right AND operand,
        /// which then throws. Inside an OR, the first field seen becomes the tolerated one, and
        /// every later field must match it.
        /// </summary>
        private void checkIfFieldToleratedInORMode(CellHolder cell)
        {
           if (!inORSearchCondition)
           {
               if (currentFieldToleratedForOR != null && fieldsAreSame(currentFieldToleratedForOR, cell))
               {
                   throw new Exception("Applying AND to same arguments [" + cell.ToString() + "]");
               }
               return;
           }

           // Inside an OR the field is still recorded in this browser's map, just as AND mode
           // does.
           mapEncounteredFieldsForAND[cell.ToString()] = cell;

           if (currentFieldToleratedForOR == null)
           {
               currentFieldToleratedForOR = cell;
               return;
           }

           throwIfFieldsAreNotSame(cell, currentFieldToleratedForOR);
        }

        /// <summary>
        /// Only outside OR mode: a second use of the same field text within this browser throws.
        /// Duplicates across AND operands are caught separately, by comparing the children's maps.
        /// </summary>
        private void checkIfFieldToleratedInANDMode(CellHolder cell)
        {
           if (inORSearchCondition) return;

           if (mapEncounteredFieldsForAND.ContainsKey(cell.ToString()))
           {
               throw new Exception("Applying AND to same argument: [" + cell.ToString() + "]");
           }
           mapEncounteredFieldsForAND[cell.ToString()] = cell;
        }

        /// <summary>
        /// Whether an argument-table column (this flag) or any other column (the next) has been
        /// seen in this subtree; the right operand of an AND/OR starts from the left operand's
        /// values.
        /// </summary>
        private bool encounteredOneArgument;
        private bool encounteredOneNonArgument;

        /// <summary>
        /// Both checks run for every argument field, and each returns early when its mode does not
        /// apply.
        /// </summary>
        private void CheckIfFieldTolerated(CellHolder cell)
        {
            checkIfFieldToleratedInORMode(cell);
            checkIfFieldToleratedInANDMode(cell);
        }

        /// <summary>
        /// Throws on the first key of map2 that is also in map1; e.g. for t.a = 1 AND t.a = 2 the
        /// left map {t.a} and the right map {t.a} collide.
        /// </summary>
        private void throwIfSameFieldsInMapsEncounteredFieldsForAND(Dictionary<string, CellHolder> map1, Dictionary<string, CellHolder> map2)
        {
            foreach (KeyValuePair<string, CellHolder> entry in map2)
            {
                if (map1.ContainsKey(entry.Key))
                {
                    throw new Exception("Applying AND to same argument: [" + entry.Key + "]");
                }
            }
        }

        /// <summary>
        /// Unwraps parentheses that hold exactly one cell, e.g. ((t.a)) becomes t.a. Returns null
        /// when it meets anything other than a parenthesis or a column path, or a parenthesis with
        /// zero or several cells; a null input also returns null.
        /// </summary>
        private CellHolder removeParenthesisAndGetColumnPath(CellHolder columnPath )
        {
            while (columnPath != null)
            {
                if (columnPath.IsKindOf("clSQLColumnPath")) break;
                if (columnPath.IsKindOf("clSQLCellInParenthesis"))
                {
                    SubCellsHolder subCells = columnPath.GetSubCells();
                    if (subCells.Count != 1)
                    {
                        columnPath = null;
                        break;
                    }
                    columnPath = subCells[0];
                }
                else
                {
                    columnPath = null;
                    break; // allow only 'clSQLCellInParenthesis' and 'clSQLColumnPath'
                }
            }
            return columnPath;
        }

        /// <summary>
        /// For a column whose text, with '.' and '"' delimiters removed, ends in '[]', returns a
        /// CreateCopy-based cell with the '[]' cut off, e.g. t."ids[]" gives t."ids". Any other
        /// column comes back as the same instance, which the '=' branch tests with Equals.
        /// </summary>
        private CellHolder manageArtificialArrayColumnPath(CellHolder columnPath)
        {
            string columnPathAsString = ZalviRo.Data.Helper.RemoveDelimitersFromPath(columnPath.ToString(),'.','"');
            if (!columnPathAsString.EndsWith("[]")) return columnPath;

            CellHolder copyOfcolumnPath = columnPath.CreateCopy();
            SubCellsHolder subCellsOfCopyOfcolumnPath = copyOfcolumnPath.GetSubCells();
            CellHolder subCell = subCellsOfCopyOfcolumnPath[0];
            // When the first sub-cell is an element list, only its last element is rebuilt:
            // unquoted, trimmed of its two trailing characters, then quoted again.
            if (subCell.IsKindOf("clSQLPathElementList"))
            {
                SubCellsHolder subCellsOfSubCell = subCell.GetSubCells();

                string lastName = subCellsOfSubCell[subCellsOfSubCell.Count - 1].ToString();
                lastName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(lastName,'"');
                CellHolder modifiedLastName = CellHolder.CreateCellIdentifier2(
                                ZalviRo.Data.Helper.AddDelimiter(lastName.Substring(0, lastName.Length - 2),'"')
                                );

                subCellsOfSubCell[subCellsOfSubCell.Count-1] = modifiedLastName;
                subCell.SetSubCells(subCellsOfSubCell);
                subCellsOfCopyOfcolumnPath[0] = subCell;
                copyOfcolumnPath.SetSubCells(subCellsOfCopyOfcolumnPath);
            }
            else
            {
                // Otherwise the whole path text minus '[]' is re-delimited and inserted as a raw
                // cell.
                columnPathAsString = columnPathAsString.Substring(0, columnPathAsString.Length - 2);
                columnPathAsString = ZalviRo.Data.Helper.AddDelimitersOnPath(columnPathAsString,'.','"');
                subCellsOfCopyOfcolumnPath[0] = CellHolder.CreateCellAsIs(columnPathAsString);
                copyOfcolumnPath.SetSubCells(subCellsOfCopyOfcolumnPath);
            }

            return copyOfcolumnPath;
        }

        /// <summary>
        /// Returns the cell that takes the given one's place, either the cell itself or a
        /// clSQLIgnore cell. Where it has browsed or consumed the sub-cells itself, it sets
        /// ProcessSubCells to false.
        /// </summary>
        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            var env = (SqlBrowserEnv)browserEnv;
            TableFieldsAndCriterias fieldsAndCriterias = env.CurrentFieldsAndCriterias;

            string aClassName = cell.GetClassNameDebug();
            // A null cell is returned unchanged before any kind check.
            if (cell.IsNull()) return cell;

            if (cell.IsKindOf("clSQLSearchCondition"))
            {
                SubCellsHolder cellSubCells = cell.GetSubCells();
                // A search condition must be exactly [left, AND/OR, right].
                if (cellSubCells.Count != 3)
                {
                    throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node.");
                }
                string cellModifier = cellSubCells[1].ToString().Trim().ToLower(); // OR / AND
                CellHolder leftExpr = cellSubCells[0];
                CellHolder rightExpr = cellSubCells[2];
                if (cellModifier == "or") // specialization for OR/ AND
                {

                    // Left OR operand: a new browser in OR mode that starts from this browser's
                    // tolerated field but with both argument flags false.
                    var smartBrowserLeft = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                    smartBrowserLeft.currentFieldToleratedForOR = currentFieldToleratedForOR;
                    smartBrowserLeft.rootIsORSearchCondition = true;
                    smartBrowserLeft.inORSearchCondition = true;
                    leftExpr = smartBrowserLeft.Browse(leftExpr, browserEnv);
                    // The right operand starts from the left's tolerated field and flags, so both
                    // operands are checked against one field; e.g. t.a = 1 OR t.b = 2 throws when
                    // t.b is compared with t.a.
                    var smartBrowserRight = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                    smartBrowserRight.currentFieldToleratedForOR = smartBrowserLeft.currentFieldToleratedForOR;
                    smartBrowserRight.rootIsORSearchCondition = true;
                    smartBrowserRight.inORSearchCondition = true;
                    smartBrowserRight.encounteredOneArgument = smartBrowserLeft.encounteredOneArgument;
                    smartBrowserRight.encounteredOneNonArgument = smartBrowserLeft.encounteredOneNonArgument;
                    rightExpr = smartBrowserRight.Browse(rightExpr, browserEnv);

                    // Because the right browser began with the left's flags, its non-argument flag
                    // covers both sides when it is tested against the left side's argument flag.
                    if ( (smartBrowserLeft.encounteredOneArgument && smartBrowserRight.encounteredOneNonArgument)
                        ||(smartBrowserRight.encounteredOneNonArgument && smartBrowserLeft.encounteredOneArgument) )
                    {
                        throw new Exception("can't mix argument and non argument criterias in OR");
                    }

                    // Flags are OR-ed into this browser so that an enclosing condition sees what
                    // either operand met.
                    encounteredOneArgument |= smartBrowserLeft.encounteredOneArgument;
                    encounteredOneArgument |= smartBrowserRight.encounteredOneArgument;
                    encounteredOneNonArgument |= smartBrowserLeft.encounteredOneNonArgument;
                    encounteredOneNonArgument |= smartBrowserRight.encounteredOneNonArgument;

                    // The right child's field is the latest one; left and right must still agree
                    // when both have set one.
                    currentFieldToleratedForOR = smartBrowserRight.currentFieldToleratedForOR;
                    throwIfFieldsAreNotSame(smartBrowserLeft.currentFieldToleratedForOR, smartBrowserRight.currentFieldToleratedForOR);

                    cellSubCells[0] = leftExpr;
                    cellSubCells[2] = rightExpr;
                    cell.SetSubCells(cellSubCells);

                    // Both operands were already browsed by the child browsers, so sub-cell
                    // processing is turned off for this cell.
                    oneCellHolderData.ProcessSubCells = false;

                }
                else if (cellModifier == "and") // specialization for OR/ AND
                {
                    // AND operands keep this browser's root-OR state and flags but not
                    // inORSearchCondition, so inside them the AND duplicate rule applies even
                    // under an OR.
                    var smartBrowserLeft = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                    smartBrowserLeft.currentFieldToleratedForOR = currentFieldToleratedForOR;    
                    smartBrowserLeft.rootIsORSearchCondition = rootIsORSearchCondition;
                    smartBrowserLeft.encounteredOneArgument = encounteredOneArgument;
                    smartBrowserLeft.encounteredOneNonArgument = encounteredOneNonArgument;
                    leftExpr = smartBrowserLeft.Browse(leftExpr, browserEnv);
                    var smartBrowserRight = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                    smartBrowserRight.currentFieldToleratedForOR = smartBrowserLeft.currentFieldToleratedForOR;
                    smartBrowserRight.rootIsORSearchCondition = rootIsORSearchCondition;
                    smartBrowserRight.encounteredOneArgument = smartBrowserLeft.encounteredOneArgument;
                    smartBrowserRight.encounteredOneNonArgument = smartBrowserLeft.encounteredOneNonArgument;
                    rightExpr = smartBrowserRight.Browse(rightExpr, browserEnv);
                    // The mixing check here applies only when some enclosing condition is an OR.
                    if (rootIsORSearchCondition)
                    {
                        if ((smartBrowserLeft.encounteredOneArgument && smartBrowserRight.encounteredOneNonArgument)
                            || (smartBrowserRight.encounteredOneNonArgument && smartBrowserLeft.encounteredOneArgument))
                        {
                            throw new Exception("can't mix argument and non argument criterias in OR");
                        }
                    }

                    encounteredOneArgument |= smartBrowserLeft.encounteredOneArgument;
                    encounteredOneArgument |= smartBrowserRight.encounteredOneArgument;
                    encounteredOneNonArgument |= smartBrowserLeft.encounteredOneNonArgument;
                    encounteredOneNonArgument |= smartBrowserRight.encounteredOneNonArgument;


                    currentFieldToleratedForOR = smartBrowserRight.currentFieldToleratedForOR;
                    // This compares the children's maps, then merges them into this browser's own
                    // map.
                    throwIfSameFieldsInMapsEncounteredFieldsForAND(smartBrowserLeft.mapEncounteredFieldsForAND, smartBrowserRight.mapEncounteredFieldsForAND);
                    // Folding the children into this map lets an enclosing AND check the whole
                    // subtree; e.g. (t.a = 1 AND t.b = 2) AND t.a = 3 throws at the outer level,
                    // where the left map {t.a, t.b} meets the right map {t.a}.
                    MergeDictionaries.Merge(mapEncounteredFieldsForAND, smartBrowserLeft.mapEncounteredFieldsForAND);
                    MergeDictionaries.Merge(mapEncounteredFieldsForAND, smartBrowserRight.mapEncounteredFieldsForAND);

                    cellSubCells[0] = leftExpr;
                    cellSubCells[2] = rightExpr;
                    cell.SetSubCells(cellSubCells);

                    oneCellHolderData.ProcessSubCells = false;
                }
                else
                {
                    // Any other connective text throws.
                    throw new Exception("Unsupported operator [" + cellModifier + "]");
                }
            }
            else if (cell.IsKindOf("clSQLPredicatIn"))
            {
                var subCells = cell.GetSubCells();
                if (subCells.Count != 3) throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node.");
                CellHolder leftExpr = subCells[0];
                CellHolder modifier = subCells[1];
                CellHolder rightExpr = subCells[2];

                // The IN left side must reduce to a bare column path, after parentheses are
                // unwrapped and a '[]' suffix is cut.
                var leftCellHolder = removeParenthesisAndGetColumnPath(leftExpr);
                if (leftCellHolder == null)
                {
                    throw new Exception("Unsupported cell type " + leftExpr.GetClassName() + " in 'IN LIST' predicat left expression.");
                }
                leftExpr = leftCellHolder;
                leftExpr = manageArtificialArrayColumnPath(leftExpr);

                // The resolved column may be null here, as in the bare column case below.
                var tableAndColumn = env.FindTableOwningColumn(leftExpr);
                // Only columns of a table whose name, with '.' appended, passes Helper.IsArgument
                // are consumed. Other IN predicates stay in place, and ProcessSubCells is left as
                // it was.
                if (tableAndColumn != null && Helper.IsArgument(tableAndColumn.Name + "."))
                {
                    if (rootIsORSearchCondition)
                    {
                        if (this.encounteredOneNonArgument)
                        {
                            throw new Exception("can't mix argument and non argument criterias in OR");
                        }
                    }

                    encounteredOneArgument = true;

                    // The field is checked against the OR/AND rules before the right side is
                    // validated.
                    CheckIfFieldTolerated(leftExpr);
                    // The modifier must be of kind clSQLNotNull, and the right side must be a
                    // single parenthesis holding one expression list.
                    if (!modifier.IsKindOf("clSQLNotNull"))
                    {
                        throw new Exception("Unsupported cell type " + modifier.GetClassName() + " in 'IN LIST' predicat.");
                    }
                    if (!rightExpr.IsKindOf("clSQLCellInParenthesis"))
                    {
                        throw new Exception("Unsupported cell type " + rightExpr.GetClassName() + " in 'IN LIST' predicat.");
                    }
                    var rightSubCells = rightExpr.GetSubCells();
                    if (rightSubCells.Count != 1)
                    {
                        throw new Exception("Unexpected number of subcells in " + rightExpr.GetClassName() + " node.");
                    }
                    var subCell = rightSubCells[0];
                    if (!subCell.IsKindOf("clSQLExprList")) throw new Exception("Unsupported cell type " + subCell.GetClassName() + " in 'IN LIST' predicat.");
                    var exprList = subCell.GetSubCells();
                    List<object> values = new List<object>();
                    using (new SetResetCultureInfo())
                    {
                        // Each list item must be a constant. NULL becomes null, integers become
                        // int, numerics become double, and strings, timestamps and other constants
                        // stay as text after UnquoteStringIfNeeded; e.g. IN (1, NULL, 7) gives [1,
                        // null, 7].
                        foreach (CellHolder someValue in exprList)
                        {
                            if (!someValue.IsKindOf("clSQLConstBase")) throw new Exception("Unsupported cell type " + someValue.GetClassName() + " in 'IN LIST' predicat values list.");
                            if (someValue.IsKindOf("clSQLConstNull"))
                            {
                                values.Add(null);
                            }
                            else
                            {
                                string value = ZalviRo.Data.Helper.UnquoteStringIfNeeded(someValue.ToString());
                                if (someValue.IsKindOf("clSQLConstString"))
                                {
                                    values.Add(value);
                                }
                                else if (someValue.IsKindOf("clSQLConstInteger"))
                                {
                                    values.Add(int.Parse(value));
                                }
                                else if (someValue.IsKindOf("clSQLConstNumeric"))
                                {
                                    values.Add(double.Parse(value));
                                }
                                else if (someValue.IsKindOf("clSQLConstTimeStamp"))
                                {
                                    values.Add(value);
                                }
                                else
                                {
                                    values.Add(value);
                                }
                            }
                        }
                    }

                    // The path key is the column name with its '"' delimiters removed.
                    string path = ZalviRo.Data.Helper.RemoveDelimiter(leftExpr.clSQLColumnPath_GetName(), '"');

                    // AddValues is true only the first time a path is seen, and that call also
                    // appended the placeholder to the right-hand list. So the left field, its
                    // table and its prefix are added just once per path, and later IN lists on the
                    // same path extend the same array.
                    if (storeArrayValuesForParametersAndSetJSONInValueList.AddValues(path, values))
                    {
                        fieldsAndCriterias.LeftFieldEqualPredicat.Add(path);
                        fieldsAndCriterias.LeftFieldEqualPredicatTable.Add(tableAndColumn.Name);
                        var subCellsHolder = new SubCellsHolder();
                        fieldsAndCriterias.LeftFieldEqualPredicatPrefix.Add(subCellsHolder);
                        subCellsHolder.AddRange(leftExpr.clSQLColumnPath_GetPrefixListCopy());
                    }

                    oneCellHolderData.ProcessSubCells = false;
                    // The consumed predicate is swapped for a clSQLIgnore cell, which is what the
                    // method returns.
                    cell = CellHolder.CreateCell("clSQLIgnore");
                }
            }
            else if (cell.IsKindOf("clSQLPredicatBinaryOperator"))
            {
                SubCellsHolder subCells = cell.GetSubCells();
                if (subCells.Count != 3)
                {
                    throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node.");
                }
                CellHolder leftExpr = subCells[0];
                CellHolder modifier = subCells[1];
                CellHolder rightExpr = subCells[2];

                // Only '=' predicates are considered here; other binary operators leave the cell
                // as it is.
                if (modifier.ToString().Trim() == "=")
                {
                    // A constant on the left with a column on the right is swapped, so 5 = t.a is
                    // handled as t.a = 5.
                    if (leftExpr.IsKindOf("clSQLConstBase") && rightExpr.IsKindOf("clSQLColumnPath"))
                    {
                        CellHolder saved = leftExpr;
                        leftExpr = rightExpr;
                        rightExpr = saved;
                    }

                    var leftCellHolder = removeParenthesisAndGetColumnPath(leftExpr);
                    // When the left side does not reduce to a column path, the predicate is left
                    // as it is.
                    if (leftCellHolder != null)
                    {
                        leftExpr = leftCellHolder;
                        var modifiedLeftExpr = manageArtificialArrayColumnPath(leftExpr);
                        bool isTransformedArtificialArrayColumnPath = false;
                        // A different object means a '[]' suffix was cut, so the value goes into
                        // the array store instead of being added as a plain pair.
                        if (!modifiedLeftExpr.Equals(leftExpr))
                        {
                            isTransformedArtificialArrayColumnPath = true;
                            leftExpr = modifiedLeftExpr;
                        }
                        var tableAndColumn = env.FindTableOwningColumn(leftExpr);
                        if (tableAndColumn != null && Helper.IsArgument(tableAndColumn.Name + "."))
                        {
                            if (rootIsORSearchCondition)
                            {
                                if (this.encounteredOneNonArgument)
                                {
                                    throw new Exception("can't mix argument and non argument criterias in OR");
                                }
                            }

                            encounteredOneArgument = true;

                            CheckIfFieldTolerated(leftExpr);
                            if ("=" != modifier.ToString().Trim())
                            {
                                throw new Exception("Unsupported operator (" + modifier.ToString() + ") in predicat.");
                            }
                            // The right side must be a constant or a unary operator expression;
                            // its text is taken after UnquoteStringIfNeeded.
                            if (!rightExpr.IsKindOf("clSQLConstBase") && !rightExpr.IsKindOf("clSQLExprUnaryOperator"))
                            {
                                throw new Exception("Unsupported cell type " + rightExpr.GetClassName() + " in predicat right expression.");
                            }
                            string value = ZalviRo.Data.Helper.UnquoteStringIfNeeded(rightExpr.ToString());

                            // For a '[]' column the single value is appended to that path's array;
                            // e.g. t."ids[]" = 1 OR t."ids[]" = 2 yields one array holding both
                            // values.
                            if (isTransformedArtificialArrayColumnPath)
                            {
                                string path = ZalviRo.Data.Helper.RemoveDelimiter(leftExpr.clSQLColumnPath_GetName(), '"');
                                if (storeArrayValuesForParametersAndSetJSONInValueList.AddValues(path, new object[] { value }))
                                {
                                    fieldsAndCriterias.LeftFieldEqualPredicat.Add(path);
                                    fieldsAndCriterias.LeftFieldEqualPredicatTable.Add(tableAndColumn.Name);
                                    var subCellsHolder = new SubCellsHolder();
                                    fieldsAndCriterias.LeftFieldEqualPredicatPrefix.Add(subCellsHolder);
                                    subCellsHolder.AddRange(leftExpr.clSQLColumnPath_GetPrefixListCopy());
                                }
                            }
                            else
                            {
                                // A plain column adds one entry to each of the three left-side
                                // lists and its value text to RightFieldEqualPredicat.
                                fieldsAndCriterias.LeftFieldEqualPredicat.Add(leftExpr.clSQLColumnPath_GetName());
                                fieldsAndCriterias.LeftFieldEqualPredicatTable.Add(tableAndColumn.Name);
                                var subCellsHolder = new SubCellsHolder();
                                fieldsAndCriterias.LeftFieldEqualPredicatPrefix.Add(subCellsHolder);
                                subCellsHolder.AddRange(leftExpr.clSQLColumnPath_GetPrefixListCopy());

                                fieldsAndCriterias.RightFieldEqualPredicat.Add(value);
                            }

                            oneCellHolderData.ProcessSubCells = false;
                            cell = CellHolder.CreateCell("clSQLIgnore");
                        }
                    }
                }
            }
            else if (cell.IsKindOf("clSQLColumnPath"))
            {
                // A column whose table is not found counts as a non-argument without the mixing
                // check; a column of a non-argument table runs the check first.
                var tableAndColumn = env.FindTableOwningColumn(cell);
                if (tableAndColumn == null)
                {
                    this.encounteredOneNonArgument = true;
                }
                else
                if (!Helper.IsArgument(tableAndColumn.Name + "."))
                {
                    if (rootIsORSearchCondition)
                    {
                        if (encounteredOneArgument)
                        {
                            throw new Exception("can't mix argument and non argument criterias in OR");
                        }
                    }
                    this.encounteredOneNonArgument = true;
                }
                else
                {
                    // This branch runs for argument columns. Any argument column reached here is
                    // counted as an argument.
                    this.encounteredOneArgument = true;
                }
            }

            return cell;
        }

        /// <summary>
        /// Ignores both parameters. The new browser has no store, so its own Browse creates one and
        /// writes the JSON at the end.
        /// </summary>
        public static SqlBrowser CreateNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            return new SqlWhereBrowser();
        }

        /// <summary>
        /// Child browsers share this browser's store, so their Browse neither creates a store nor
        /// writes JSON; only the browser that created the store does.
        /// </summary>
        internal SqlBrowser internalCreateNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            return new SqlWhereBrowser() { storeArrayValuesForParametersAndSetJSONInValueList = storeArrayValuesForParametersAndSetJSONInValueList };
        }

        /// <summary>
        /// Builds the environment for one tree level. It shares the parent's
        /// MapLevel2FieldsAndCriterias, registers a new TableFieldsAndCriterias under the node's
        /// FullPath (e.g. "0,2"), replacing any earlier entry for that path, and makes that entry
        /// current.
        /// </summary>
        public static ZalviRo.D7Sql.SqlBrowserEnv CreateNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
        {
            var env0 = (SqlBrowserEnv)browserEnv;
            var env = new SqlBrowserEnv()
            {
                MapLevel2FieldsAndCriterias = env0.MapLevel2FieldsAndCriterias
            };

            TableFieldsAndCriterias criterias = new TableFieldsAndCriterias();
            string path = levelTreeNode.FullPath;
            env0.MapLevel2FieldsAndCriterias[path] = criterias;
            env.CurrentFieldsAndCriterias = criterias;

            return env;
        }

        /// <summary>
        /// Both overrides forward to the static factories.
        /// </summary>
        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            return CreateNewBrowser(levelTreeNode, env);
        }

        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
        {
            return CreateNewEnv(levelTreeNode, env);
        }

        /// <summary>
        /// Null until the first Browse, or set by internalCreateNewBrowser to the parent's store.
        /// </summary>
        private StoreArrayValuesForParametersAndSetJSONInValueList storeArrayValuesForParametersAndSetJSONInValueList =
            null;


        /// <summary>
        /// A browser that finds no store creates one over the current criteria's
        /// RightFieldEqualPredicat, walks the tree, then writes each path's collected values as
        /// JSON into the placeholder slots. Nested calls that share a store skip both of these
        /// steps.
        /// </summary>
        public CellHolder Browse(CellHolder cell, CellHolderBrowserEnv browserEnv)
        {
            var env = (SqlBrowserEnv)browserEnv;

            bool selfCreateStoreArrayValuesForParametersAndSetJSONInValueList = this.storeArrayValuesForParametersAndSetJSONInValueList==null;
            if (selfCreateStoreArrayValuesForParametersAndSetJSONInValueList)
            {
                this.storeArrayValuesForParametersAndSetJSONInValueList 
                    = new StoreArrayValuesForParametersAndSetJSONInValueList(
                        env.CurrentFieldsAndCriterias.RightFieldEqualPredicat);
            }

            var ret= base.Browse(cell, env);
            if (selfCreateStoreArrayValuesForParametersAndSetJSONInValueList)
            {
                  storeArrayValuesForParametersAndSetJSONInValueList.GenerateJSONStrings();
            }
            return ret;
        }


    }

    /// <summary>
    /// Collects values per path and reserves one slot per new path in a caller's string list;
    /// GenerateJSONStrings later overwrites each slot with a JSON array of that path's values.
    /// </summary>
    internal class StoreArrayValuesForParametersAndSetJSONInValueList : IDisposable
    {
        private class IndexInListOfStringAndValues
        {
            public int IndexInListOfString
            {
                get;
                set;
            }

            public List<object> Values
            {
                get;
                set;
            }

            public IndexInListOfStringAndValues()
            {
                Values = new List<object>();
            }
        }

        /// <summary>
        /// When true (the default), each value is first passed to ZalviRoJsonTag.ManageTag. If that
        /// returns true, the possibly changed value is appended through ToString instead of
        /// Helper.GetValueAsJson.
        /// </summary>
        public bool Allow_zalviroJsonTag { get; set; }

        /// <summary>
        /// Trace: "1" sits at index 0, path1 reserves index 1, "3" to "5" take indexes 2 to 4, and
        /// path2 reserves index 5. The second path1 call only adds 4.4, so GenerateJSONStrings
        /// writes path1's four values at index 1 and path2's three values at index 5.
        /// </summary>
        public static void SampleUsage()
        {
            List<string> myList = new List<string>();


            string myResult;

            using (StoreArrayValuesForParametersAndSetJSONInValueList stor = new StoreArrayValuesForParametersAndSetJSONInValueList(myList))
            {
                myList.Add("1");
                stor.AddValues("path1", new object[] { "a", 123, DateTime.Now });
                myList.Add("3");
                myList.Add("4");
                myList.Add("5");
                stor.AddValues("path2", new object[] { "b", 222, 3.3 });
                stor.AddValues("path1", new object[] { 4.4 });

                stor.GenerateJSONStrings();
            }
            myResult = "";
            foreach (var v in myList)
            {
                myResult += v + System.Environment.NewLine;
            }

        }

        /// <summary>
        /// The list whose slots are reserved and filled; Dispose only drops the reference to it.
        /// </summary>
        IList<string> lst;
        public StoreArrayValuesForParametersAndSetJSONInValueList(IList<string> lst)
        {
            this.lst = lst;

            Allow_zalviroJsonTag = true;
        }

        /// <summary>
        /// Maps each delimiter-free path to its slot index and values, so paths differing only in
        /// '"' delimiters share one slot.
        /// </summary>
        private Dictionary<string, IndexInListOfStringAndValues> mapPath2IndexInListOfString = new Dictionary<string, IndexInListOfStringAndValues>();

        public bool AddValues(string path, IList<object> values)
        {
            bool resultNewPath = false;

            path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '"');

            IndexInListOfStringAndValues indexInListOfString;
            if (mapPath2IndexInListOfString.ContainsKey(path))
            {
                indexInListOfString = mapPath2IndexInListOfString[path];
            }
            else
            {
                // A new path appends a placeholder and remembers its position, Count - 1; the
                // placeholder text stays unless GenerateJSONStrings runs.
                lst.Add("TO FIIL WITH JSON");
                resultNewPath = true;
                int index = lst.Count() - 1;
                indexInListOfString = new IndexInListOfStringAndValues()
                {
                    IndexInListOfString = index,
                    Values = new List<object>()
                };
                mapPath2IndexInListOfString[path] = indexInListOfString;
            }

            // Values accumulate in call order, duplicates included.
            indexInListOfString.Values.AddRange(values);

            return resultNewPath;
        }

        public void GenerateJSONStrings()
        {
            // Each path's values become '[' + the values joined by ',' + ']'; an empty values list
            // gives "[]".
            foreach (KeyValuePair<string, IndexInListOfStringAndValues> entry in mapPath2IndexInListOfString)
            {
                StringBuilder sb = new StringBuilder("[");
                bool firstValue = true;
                foreach (var value in entry.Value.Values)
                {
                    if (!firstValue) sb.Append(",");
                    firstValue = false;

                    var valueOut = value;
                    bool valueAppended = false;
                    if (Allow_zalviroJsonTag && ZalviRoJsonTag.ManageTag(ref valueOut))
                    {
                        sb.Append(valueOut.ToString()); valueAppended = true;
                    }
                    if (!valueAppended)
                    {
                        sb.Append(Helper.GetValueAsJson(valueOut));
                    }
                }
                sb.Append("]");
                // Overwrites the placeholder at the index saved by AddValues.
                lst[entry.Value.IndexInListOfString] = sb.ToString();
            }
        }


        /// <summary>
        /// Clears the path map and drops both references; the list itself keeps whatever JSON was
        /// already written.
        /// </summary>
        public void Dispose()
        {
            lst = null;
            if (mapPath2IndexInListOfString != null)
            {
                mapPath2IndexInListOfString.Clear();
                mapPath2IndexInListOfString = null;
            }
        }
    }
}
