/*
 * Walks a parsed SQL WHERE tree and pulls out the criteria on columns whose owning table is an
 * argument, recording field names and values into the current TablesFieldsAndCriterias and into
 * shared array and range stores, then replacing each such predicate with a clSQLIgnore cell. AND
 * and OR nodes are not left to the base walk: each operand gets a child browser seeded with this
 * browser's blacklists, current OR field and flags, and the child's results are folded back in
 * afterwards. The checks enforce three rules: an OR may join predicates on only one argument
 * field, one argument field may not appear on both sides of an AND, and argument and non-argument
 * columns may not be mixed under an OR. The outermost Browse call creates the two stores and
 * finalizes them once the whole walk is done, and child browsers share those stores.
 */
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.dordelix.Collections;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Misc;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    /// <summary>
    /// Each instance holds the tolerance state for one subtree; state flows explicitly from parent
    /// to child when an AND or OR node creates operand browsers, and back from child to parent once
    /// they finish.
    /// </summary>
    internal class SqlWhereBrowser : SqlBrowser
    {
        /// <summary>
        /// Set true on the operand browsers of an OR and copied into AND operands below it; while
        /// true, a predicate that would join argument and non-argument columns throws.
        /// </summary>
        private bool rootIsORSearchCondition;
        /// <summary>
        /// True only on a browser created directly for an OR operand; the AND case does not copy
        /// it, so operands of an AND nested inside an OR are checked in AND mode again.
        /// </summary>
        private bool inORSearchCondition;

        /// <summary>
        /// Whether an argument column or a non-argument column has been seen in this subtree;
        /// children start from these flags and parents OR the children's flags back in, which lets
        /// a later operand detect a mix.
        /// </summary>
        private bool encounteredOneArgument;
        private bool encounteredOneNonArgument;

        /// <summary>
        /// Field text keys of argument fields that may no longer appear in an OR (first) or in an
        /// AND (second); the value written here is 1 and only the key is tested. Children receive
        /// these same instances by reference, so marks made deep in the tree are visible at once to
        /// every browser sharing them.
        /// </summary>
        Dictionary<string, int> fieldsNoMoreToleratedForOR = new Dictionary<string, int>();
        Dictionary<string, int> fieldsNoMoreToleratedForAND = new Dictionary<string, int>();

        /// <summary>
        /// The single argument field an OR chain is restricted to; null until the first argument
        /// predicate under an OR is seen. It passes from the left operand to the right one and then
        /// up to the parent.
        /// </summary>
        CellHolder currentFieldToleratedForOR;
        /// <summary>
        /// Argument fields seen under AND, keyed by field text. Unlike the two dictionaries above,
        /// each browser starts with its own, and the AND case compares the left and right maps
        /// before merging both upward.
        /// </summary>
        Dictionary<string, CellHolder> mapEncounteredFieldsForAND = new Dictionary<string, CellHolder>();

        /// <summary>
        /// Collectors for IN and trailing-[] value lists and for BETWEEN ranges; created by the
        /// outermost Browse and handed by reference to every child made by
        /// internalCreateNewBrowser.
        /// </summary>
        StoreArrayValuesForParameters storeArrayValuesForParameters;
        StoreRangesForParameters storeRangesForParameters;

        public SqlWhereBrowser(IArgumentsHelper argumentHlp) : base(argumentHlp)
        {
        }

        /// <summary>
        /// Two fields are the same when their text forms are equal; a null on either side counts as
        /// different, so a null current OR field never matches anything.
        /// </summary>
        static private bool fieldsAreSame(CellHolder cell1, CellHolder cell2)
        {
            if (cell1 == null) { return false; }
            if (cell2 == null) { return false; }

            if (cell1.ToString() == cell2.ToString()) { return true; }
            return false;
        }

        /// <summary>
        /// Throws when the field was already closed to OR, for example after an AND sibling
        /// constrained it; the message carries the text of the enclosing predicate. A null field is
        /// ignored.
        /// </summary>
        private void throwIfFieldIsNoMoreToleratedForOR(CellHolder cell, CellHolder exprWhereCellIsUsed)
        {
            if (cell == null) { return; }
            if (fieldsNoMoreToleratedForOR.ContainsKey(cell.ToString()))
            {
                throw new Exception(
                    "this field ["
                    + cell.ToString()
                    + "] has already been used and cannot be used around here:" + Environment.NewLine
                    + exprWhereCellIsUsed.ToString());
            }
        }

        /// <summary>
        /// Same check against the AND blacklist, which the OR case fills with the field its chain
        /// settled on, so that field cannot reappear in an AND beside the OR.
        /// </summary>
        private void throwIfFieldIsNoMoreToleratedForAND(CellHolder cell, CellHolder exprWhereCellIsUsed)
        {
            if (cell == null) { return; }
            if (fieldsNoMoreToleratedForAND.ContainsKey(cell.ToString()))
            {
                throw new Exception(
                    "this field ["
                    + cell.ToString()
                    + "] has already been used and cannot be used around here:" + Environment.NewLine
                    + exprWhereCellIsUsed.ToString());
            }
        }

        /// <summary>
        /// Passes silently when either side is missing or is a null cell, so the first operand of
        /// an OR, which has nothing to compare with yet, never throws here; otherwise the two text
        /// forms must match.
        /// </summary>
        static private void throwIfFieldsAreNotSame(CellHolder cell1, CellHolder cell2)
        {
            if (cell1 == null) { return; }
            if (cell2 == null) { return; }
            if (cell1.IsNull() || cell2.IsNull()) { return; }

            if (!fieldsAreSame(cell1, cell2))
            {
                throw new Exception(
                    "Applying OR to different arguments: "
                    + "[" + cell1.ToString() + "] [" + cell2.ToString() + "]"
                    );
            }
        }

        /// <summary>
        /// Outside OR mode the field only has to differ from the OR field carried in from the left
        /// and be absent from the AND blacklist. Example: in (a = 1 OR a = 2) AND a = 3 the left
        /// AND operand ends with OR field a, the right operand inherits it, and a = 3 throws
        /// "Applying AND to same arguments". Inside OR mode the field must not be OR-blacklisted,
        /// is recorded for later AND comparison, and then either becomes the chain's field or must
        /// equal it.
        /// </summary>
        private void checkIfFieldToleratedInORMode(CellHolder cell, CellHolder exprWhereCellIsUsed)
        {
            if (!inORSearchCondition)
            {
                if (currentFieldToleratedForOR != null)
                {
                    if (fieldsAreSame(currentFieldToleratedForOR, cell))
                    {
                        throw new Exception(
                            "Applying AND to same arguments "
                            + "[" + cell.ToString()
                            + "]");
                    }
                }
                throwIfFieldIsNoMoreToleratedForAND(cell, exprWhereCellIsUsed);
                return;
            }

            throwIfFieldIsNoMoreToleratedForOR(cell, exprWhereCellIsUsed);
            // Recorded even in OR mode so that an AND enclosing this OR can detect the same field
            // on its other side.
            mapEncounteredFieldsForAND[cell.ToString()] = cell;

            // The first argument field seen under an OR fixes the chain; for a = 1 OR b = 2, a is
            // stored here by the left browser, then b fails the comparison below with "Applying OR
            // to different arguments".
            if (currentFieldToleratedForOR == null)
            {
                currentFieldToleratedForOR = cell;
            }
            else
            {
                throwIfFieldsAreNotSame(cell, currentFieldToleratedForOR);
            }
        }

        /// <summary>
        /// Does nothing in OR mode. Otherwise rejects a field already in this browser's map, which
        /// holds the fields recorded directly here plus those merged up from child browsers by the
        /// AND case.
        /// </summary>
        private void checkIfFieldToleratedInANDMode(CellHolder cell)
        {
            if (inORSearchCondition) { return; }

            if (mapEncounteredFieldsForAND.ContainsKey(cell.ToString()))
            {
                throw new Exception
                    (
                    "Applying AND to same argument: "
                    + "[" + cell.ToString() + "]"
                    );
            }
            mapEncounteredFieldsForAND[cell.ToString()] = cell;
        }

        /// <summary>
        /// Entry point for every argument predicate. In OR mode only the first check acts; outside
        /// it both act, the first against the carried OR field and the AND blacklist, the second
        /// against fields already seen under AND.
        /// </summary>
        private void CheckIfFieldTolerated(
            CellHolder cell,
            CellHolder exprWhereCellIsUsed
            )
        {
            checkIfFieldToleratedInORMode(cell, exprWhereCellIsUsed);
            checkIfFieldToleratedInANDMode(cell);
        }

        /// <summary>
        /// Throws on the first key of map2 that map1 also holds; called with the left and right
        /// operands' maps of an AND, so a = 1 AND a = 2 fails here with key a.
        /// </summary>
        private void throwIfSameFieldsInMapsEncounteredFieldsForAND(Dictionary<string, CellHolder> map1, Dictionary<string, CellHolder> map2)
        {
            foreach (var kv in map2)
            {
                if (map1.ContainsKey(kv.Key))
                {
                    throw new Exception
                        (
                        "Applying AND to same argument: "
                        + "[" + kv.Key + "]"
                        );
                }
            }
        }

        /// <summary>
        /// Unwraps single-child parentheses until a column path is reached, so ((t.a)) yields t.a.
        /// Returns null for any other cell kind or for parentheses that hold other than exactly one
        /// sub-cell; IN and BETWEEN then throw, while '=' leaves the comparison alone.
        /// </summary>
        private CellHolder removeParenthesisAndGetColumnPath(CellHolder columnPath)
        {
            while (columnPath != null)
            {
                if (columnPath.IsKindOf("clSQLColumnPath"))
                {
                    return columnPath;
                }
                else if (columnPath.IsKindOf("clSQLCellInParenthesis"))
                {
                    SubCellsHolder subCells = columnPath.GetSubCells();
                    if (1 != subCells.Count) { return null; }
                    columnPath = subCells[0];
                }
                else
                {
                    columnPath = null;
                }
            }
            return columnPath;
        }

        /// <summary>
        /// Turns a constant cell into a value: null for the NULL constant, int or double for
        /// integer and numeric constants, and the unquoted text for strings, timestamps and any
        /// other constant kind. int.Parse and double.Parse read with the current culture and throw
        /// on malformed or out-of-range text, such as an integer constant beyond int range; the
        /// callers make these calls inside a SetResetCultureInfo block. A non-constant cell throws,
        /// and errorTxtEnd names where it was found.
        /// </summary>
        object getConstCellData(CellHolder cell, string errorTxtEnd)
        {
            if (!cell.IsKindOf("clSQLConstBase")) { throw new Exception("Unsupported cell type " + cell.GetClassName() + " " + errorTxtEnd + "; expecting clSQLConstBase"); }

            object ret;
            if (cell.IsKindOf("clSQLConstNull"))
            {
                ret = null;
            }
            else
            {
                string strData = Data.Helper.UnquoteStringIfNeeded(cell.ToString());
                if (cell.IsKindOf("clSQLConstString"))
                {
                    ret = strData;
                }
                else if (cell.IsKindOf("clSQLConstInteger"))
                {
                    ret = int.Parse(strData);
                }
                else if (cell.IsKindOf("clSQLConstNumeric"))
                {
                    ret = double.Parse(strData);
                }
                else if (cell.IsKindOf("clSQLConstTimeStamp"))
                {
                    ret = strData;
                }
                else
                {
                    ret = strData;
                }
            }

            return ret;
        }


        // columnPath can be a clSQLColumnPath or a clSQLArrayColumnPath
        private CellHolder manageArtificialArrayColumnPath(CellHolder columnPath)
        {
            // A path whose text does not end in [] comes back as the very same instance; the '='
            // branch tests ReferenceEquals to learn whether brackets were stripped.
            string path = Data.Helper.RemoveDelimitersFromPath(columnPath.ToString(), '.', '"');
            if (!path.EndsWith("[]")) { return columnPath; }

            // fields in "where" parameter can only be : "path.to.field." ; never "path.to.field[].". therefore, Dottables.GetJoins() can't interpret this path.
            CellHolder copyFieldPath = columnPath.CreateCopy();

            // The first sub-cell of the copy holds the path proper and is the part rewritten
            // below.
            SubCellsHolder subCellsForCopy = copyFieldPath.GetSubCells();
            CellHolder fieldPath = subCellsForCopy[0];
            // With an element list only the last element changes: a last element such as "tags[]"
            // loses its delimiters and then its final two characters, and is rebuilt as identifier
            // "tags" with delimiters added back; the list is then written back into the copy.
            if (fieldPath.IsKindOf("clSQLPathElementList"))
            {
                SubCellsHolder pathElements = fieldPath.GetSubCells();
                string lastPathElement = Data.Helper.RemoveDelimiterIfNeeded(pathElements[pathElements.Count - 1].ToString(), '"');
                CellHolder artificiallyTreatedAsRegularPathElement = CellHolder.CreateCellIdentifier2(Data.Helper.AddDelimiter(lastPathElement.Substring(0, lastPathElement.Length - 2), '"'));
                pathElements[pathElements.Count - 1] = artificiallyTreatedAsRegularPathElement;
                fieldPath.SetSubCells(pathElements);
                subCellsForCopy[0] = fieldPath;
                copyFieldPath.SetSubCells(subCellsForCopy);
            }
            else
            {
                // Otherwise the whole path text, minus its last two characters, is re-delimited
                // and stored as a verbatim cell, so t.tags[] becomes t.tags before the delimiters
                // are added.
                path = path.Substring(0, path.Length - 2);
                path = Data.Helper.AddDelimitersOnPath(path, '.', '"');
                subCellsForCopy[0] = CellHolder.CreateCellAsIs(path);
                copyFieldPath.SetSubCells(subCellsForCopy);
            }

            return copyFieldPath;
        }

        /// <summary>
        /// Folds the child's OR and AND blacklists into this browser's once the child has been
        /// browsed.
        /// </summary>
        private void mergeFieldsNoMoreToleratedForORandAND(SqlWhereBrowser b)
        {
            MergeDictionaries.Merge<string, int>(fieldsNoMoreToleratedForOR, b.fieldsNoMoreToleratedForOR);
            MergeDictionaries.Merge<string, int>(fieldsNoMoreToleratedForAND, b.fieldsNoMoreToleratedForAND);
        }

        /// <summary>
        /// Called by the base walk for each cell and returns the cell to keep in the tree. Argument
        /// predicates come back as a new clSQLIgnore cell with ProcessSubCells cleared, AND and OR
        /// nodes come back holding their browsed operands, and other cells are returned as they are
        /// after any flag updates.
        /// </summary>
        protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            SqlBrowserEnv env = (SqlBrowserEnv)browserEnv;
            TablesFieldsAndCriterias fieldsAndCriterias = env.CurrentFieldsAndCriterias;


            string cellClassNameDebug = cell.GetClassNameDebug();
            if (cell.IsNull()) { return cell; }
            if (cell.IsKindOf("clSQLSearchCondition"))
            {
                // A search condition is left operand, operator text and right operand; the
                // operator is compared trimmed and lower-cased, so OR and Or both match, and
                // anything other than and or or throws below.
                SubCellsHolder subCells = cell.GetSubCells();
                if (3 != subCells.Count) { throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node."); }
                string op = subCells[1].ToString().Trim().ToLower();
                CellHolder eLeft = subCells[0];
                CellHolder eRight = subCells[2];

                CellHolder eLeftCopy = eLeft.CreateCopy();
                CellHolder eRightCopy = eRight.CreateCopy();

                // bIsRightInParenthesis decides, in the AND case, whether the right operand
                // inherits the left operand's OR field.
                bool bIsLeftInParenthesis = (eLeft.IsKindOf("clSQLCellInParenthesis") || eLeft.IsKindOf("clSQLCellExprInParenthesis"));
                bool bIsRightInParenthesis = (eRight.IsKindOf("clSQLCellInParenthesis") || eRight.IsKindOf("clSQLCellExprInParenthesis"));

                switch (op)
                {
                    case "or":
                        #region case or:
                        {
                            // Each OR operand gets its own browser that shares this browser's
                            // blacklists and stores, starts from the current OR field and runs in
                            // OR mode; the right one also starts from the left one's field and
                            // flags, so both operands are held to one field and one kind of
                            // column.
                            SqlWhereBrowser leftBrowser = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                            leftBrowser.fieldsNoMoreToleratedForOR = this.fieldsNoMoreToleratedForOR;
                            leftBrowser.fieldsNoMoreToleratedForAND = this.fieldsNoMoreToleratedForAND;
                            leftBrowser.currentFieldToleratedForOR = this.currentFieldToleratedForOR;
                            leftBrowser.rootIsORSearchCondition = true;
                            leftBrowser.inORSearchCondition = true;
                            eLeft = leftBrowser.Browse(eLeft, browserEnv);
                            mergeFieldsNoMoreToleratedForORandAND(leftBrowser);
                            // The field the left operand settled on may not then appear in an AND
                            // beside this OR.
                            if (leftBrowser.currentFieldToleratedForOR != null)
                            {
                                fieldsNoMoreToleratedForAND[leftBrowser.currentFieldToleratedForOR.ToString()] = 1;
                            }

                            SqlWhereBrowser rightBrowser = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                            rightBrowser.fieldsNoMoreToleratedForOR = this.fieldsNoMoreToleratedForOR;
                            rightBrowser.fieldsNoMoreToleratedForAND = this.fieldsNoMoreToleratedForAND;
                            rightBrowser.currentFieldToleratedForOR = leftBrowser.currentFieldToleratedForOR;
                            rightBrowser.rootIsORSearchCondition = true;
                            rightBrowser.inORSearchCondition = true;
                            rightBrowser.encounteredOneArgument = leftBrowser.encounteredOneArgument;
                            rightBrowser.encounteredOneNonArgument = leftBrowser.encounteredOneNonArgument;
                            eRight = rightBrowser.Browse(eRight, browserEnv);
                            mergeFieldsNoMoreToleratedForORandAND(rightBrowser);
                            if (rightBrowser.currentFieldToleratedForOR != null)
                            {
                                fieldsNoMoreToleratedForAND[rightBrowser.currentFieldToleratedForOR.ToString()] = 1;
                            }

                            if (leftBrowser.encounteredOneArgument && rightBrowser.encounteredOneNonArgument
                                || rightBrowser.encounteredOneNonArgument && leftBrowser.encounteredOneArgument)
                            {
                                throw new Exception("can't mix argument and non argument criterias in OR");
                            }

                            // Flags from both operands are OR'ed into this browser, so an
                            // enclosing AND or OR sees what this subtree contained.
                            this.encounteredOneArgument |= leftBrowser.encounteredOneArgument;
                            this.encounteredOneArgument |= rightBrowser.encounteredOneArgument;
                            this.encounteredOneNonArgument |= leftBrowser.encounteredOneNonArgument;
                            this.encounteredOneNonArgument |= rightBrowser.encounteredOneNonArgument;

                            // The chain's field is passed up: an enclosing OR continues with the
                            // same field, and an enclosing AND blacklists it.
                            this.currentFieldToleratedForOR = rightBrowser.currentFieldToleratedForOR;
                            throwIfFieldsAreNotSame(leftBrowser.currentFieldToleratedForOR, rightBrowser.currentFieldToleratedForOR);

                            // The operands are written back because the child browsers may have
                            // swapped predicates for ignore cells; ProcessSubCells is cleared
                            // because both operands have already been browsed.
                            subCells[0] = eLeft;
                            subCells[2] = eRight;
                            cell.SetSubCells(subCells);
                            oneCellHolderData.ProcessSubCells = false;
                        }
                        #endregion
                        break;
                    case "and":
                        #region case and:
                        {
                            // AND operands are not put in OR mode, but they keep
                            // rootIsORSearchCondition and the flags, so a mix beneath an enclosing
                            // OR is still caught.
                            SqlWhereBrowser leftBrowser = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                            leftBrowser.fieldsNoMoreToleratedForOR = this.fieldsNoMoreToleratedForOR;
                            leftBrowser.fieldsNoMoreToleratedForAND = this.fieldsNoMoreToleratedForAND;
                            leftBrowser.currentFieldToleratedForOR = this.currentFieldToleratedForOR;
                            leftBrowser.rootIsORSearchCondition = this.rootIsORSearchCondition;
                            leftBrowser.encounteredOneArgument = this.encounteredOneArgument;
                            leftBrowser.encounteredOneNonArgument = this.encounteredOneNonArgument;
                            eLeft = leftBrowser.Browse(eLeft, browserEnv);
                            mergeFieldsNoMoreToleratedForORandAND(leftBrowser);
                            // A field fixed by an OR inside the left operand is closed to both OR
                            // and AND from here on, so in (a = 1 OR a = 2) AND a = 3 the right
                            // side is rejected.
                            if (leftBrowser.currentFieldToleratedForOR != null)
                            {
                                fieldsNoMoreToleratedForOR[leftBrowser.currentFieldToleratedForOR.ToString()] = 1;
                                fieldsNoMoreToleratedForAND[leftBrowser.currentFieldToleratedForOR.ToString()] = 1;
                            }

                            SqlWhereBrowser rightBrowser = (SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env);
                            rightBrowser.fieldsNoMoreToleratedForOR = this.fieldsNoMoreToleratedForOR;
                            rightBrowser.fieldsNoMoreToleratedForAND = this.fieldsNoMoreToleratedForAND;
                            // A parenthesised right operand starts with no OR field of its own;
                            // otherwise it inherits the left's, so a bare right-hand predicate on
                            // that field is rejected as an AND on the same argument.
                            if (bIsRightInParenthesis)
                            {
                                leftBrowser.currentFieldToleratedForOR = null;
                            }
                            else
                            {
                                rightBrowser.currentFieldToleratedForOR = leftBrowser.currentFieldToleratedForOR;
                            }
                            rightBrowser.rootIsORSearchCondition = rootIsORSearchCondition;
                            rightBrowser.encounteredOneArgument = leftBrowser.encounteredOneArgument;
                            rightBrowser.encounteredOneNonArgument = leftBrowser.encounteredOneNonArgument;
                            eRight = rightBrowser.Browse(eRight, browserEnv);
                            mergeFieldsNoMoreToleratedForORandAND(rightBrowser);
                            if (rightBrowser.currentFieldToleratedForOR != null)
                            {
                                fieldsNoMoreToleratedForOR[rightBrowser.currentFieldToleratedForOR.ToString()] = 1;
                                fieldsNoMoreToleratedForAND[rightBrowser.currentFieldToleratedForOR.ToString()] = 1;
                            }

                            // The mixing check applies only beneath an OR; a plain AND may join
                            // argument and non-argument criteria.
                            if (rootIsORSearchCondition)
                            {
                                if (leftBrowser.encounteredOneArgument && rightBrowser.encounteredOneNonArgument
                                 || rightBrowser.encounteredOneNonArgument && leftBrowser.encounteredOneArgument)
                                {
                                    throw new Exception("can't mix argument and non argument criterias in OR");
                                }
                            }

                            this.encounteredOneArgument |= leftBrowser.encounteredOneArgument;
                            this.encounteredOneArgument |= rightBrowser.encounteredOneArgument;
                            this.encounteredOneNonArgument |= leftBrowser.encounteredOneNonArgument;
                            this.encounteredOneNonArgument |= rightBrowser.encounteredOneNonArgument;

                            // The right operand's OR field, which may have been inherited from the
                            // left, is what this node passes upward.
                            this.currentFieldToleratedForOR = rightBrowser.currentFieldToleratedForOR;

                            // Each operand kept its own encountered map, so a key shared by both
                            // means the same argument field on both sides of this AND; both maps
                            // are then merged upward so enclosing ANDs can check them.
                            throwIfSameFieldsInMapsEncounteredFieldsForAND(leftBrowser.mapEncounteredFieldsForAND, rightBrowser.mapEncounteredFieldsForAND);
                            MergeDictionaries.Merge(mapEncounteredFieldsForAND, leftBrowser.mapEncounteredFieldsForAND);
                            MergeDictionaries.Merge(mapEncounteredFieldsForAND, rightBrowser.mapEncounteredFieldsForAND);

                            subCells[0] = eLeft;
                            subCells[2] = eRight;
                            cell.SetSubCells(subCells);
                            oneCellHolderData.ProcessSubCells = false;
                        }
                        #endregion
                        break;
                    default:
                        throw new Exception("Unsupported operator [" + op + "]");
                }
            }
            else if (cell.IsKindOf("clSQLPredicatIn"))
            {
                #region case IN
                // IN has three sub-cells: the left expression, a test cell that must be
                // clSQLNotNull, and a parenthesised expression list.
                SubCellsHolder subCells = cell.GetSubCells();
                if (3 != subCells.Count) { throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node."); }
                CellHolder leftPart = subCells[0];
                CellHolder testIn = subCells[1];
                CellHolder inRightPart = subCells[2];

                // The left side must reduce to a column path through single-child parentheses;
                // this throws before the argument test, so it applies to non-argument IN
                // predicates as well.
                CellHolder fieldPath = removeParenthesisAndGetColumnPath(leftPart);
                if (fieldPath == null) { throw new Exception("Unsupported cell type " + leftPart.GetClassName() + " in 'IN LIST' predicat left expression."); }
                leftPart = fieldPath;

                leftPart = manageArtificialArrayColumnPath(leftPart); // let's handle unusual situation... a path with [] at the end which is weird (not supposed to be there; but a common mistake to put it).

                // Whether the owning table is an argument decides everything below; a non-argument
                // IN predicate is returned unchanged.
                ZalviRo.D7Sql.SqlBrowserEnv.OneTableAndOneAlias table = env.FindTableOwningColumn(leftPart, true);
                bool isArgument = env.ArgumentHlp.IsArgument(table.Name + ".");
                if (isArgument)
                {
                    // The mixing check runs before the flag is set, so under an OR an argument
                    // predicate after a non-argument column throws.
                    if (rootIsORSearchCondition && encounteredOneNonArgument)
                    {
                        throw new Exception("can't mix argument and non argument criterias in OR");
                    }
                    encounteredOneArgument = true;
                    CheckIfFieldTolerated(leftPart, cell);

                    if (!testIn.IsKindOf("clSQLNotNull")) { throw new Exception("Unsupported cell type " + testIn.GetClassName() + " in 'IN LIST' predicat."); }
                    if (!inRightPart.IsKindOf("clSQLCellInParenthesis")) { throw new Exception("Unsupported cell type " + inRightPart.GetClassName() + " in 'IN LIST' predicat."); }
                    SubCellsHolder inRightPartSubCells = inRightPart.GetSubCells();
                    if (1 != inRightPartSubCells.Count) { throw new Exception("Unexpected number of subcells in " + inRightPart.GetClassName() + " node."); }
                    CellHolder exprList = inRightPartSubCells[0];
                    if (!exprList.IsKindOf("clSQLExprList")) { throw new Exception("Unsupported cell type " + exprList.GetClassName() + " in 'IN LIST' predicat."); }
                    SubCellsHolder values = exprList.GetSubCells();

                    // Each list value goes through getConstCellData, so IN (1, 2.5, 'x', NULL)
                    // yields int 1, double 2.5, string x and null.
                    List<object> allValues = new List<object>();

                    using (SetResetCultureInfo scci = new SetResetCultureInfo())
                    {
                        foreach (CellHolder valueCell in values)
                        {
                            object value = getConstCellData(valueCell, "in 'IN LIST' predicat values list");
                            allValues.Add(value);
                        }
                    }
                    // The values go to the array store, whose GenerateSingleValueList is called at
                    // the end of the outermost Browse; the field is registered as a left predicate
                    // only when AddValues returns true.
                    string fieldname = Data.Helper.RemoveDelimiterIfNeeded(leftPart.clSQLColumnPath_GetName(), '"');
                    if (storeArrayValuesForParameters.AddValues(fieldname, allValues))
                    {
                        fieldsAndCriterias.AddLeftFieldEqualPredicat(
                            fieldname,
                            table.Name,
                            leftPart.clSQLColumnPath_GetPrefixListCopy()
                            );
                    }

                    oneCellHolderData.ProcessSubCells = false;
                    // The predicate is replaced in the returned tree by a new clSQLIgnore cell.
                    cell = CellHolder.CreateCell("clSQLIgnore");
                }
                #endregion
            }
            else if (cell.IsKindOf("clSQLPredicatBinaryOperator"))
            {
                #region case binary compare
                SubCellsHolder subCells = cell.GetSubCells();
                if (3 != subCells.Count) { throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node."); }
                CellHolder eLeft = subCells[0];
                CellHolder op = subCells[1];
                CellHolder eRight = subCells[2];

                // Only '=' comparisons are examined; any other operator leaves the cell unchanged.
                if ("=" == op.ToString().Trim())
                {
                    // (expression) operator constant
                    if (eLeft.IsKindOf("clSQLConstBase")
                        && eRight.IsKindOf("clSQLColumnPath")
                        )
                    {
                        // Written as constant = column, such as 5 = t.a, the operands are swapped
                        // so the column is on the left.
                        CellHolder swap = eLeft;
                        eLeft = eRight;
                        eRight = swap;
                    }

                    // A left side that does not reduce to a column path leaves the comparison
                    // untouched, unlike IN and BETWEEN, which throw.
                    CellHolder fieldPath = removeParenthesisAndGetColumnPath(eLeft);
                    if (fieldPath != null)
                    {
                        eLeft = fieldPath;

                        CellHolder eLeftWithoutTrailingBrackets = manageArtificialArrayColumnPath(eLeft); // let's handle unusual situation... a path with [] at the end which is weird (not supposed to be there; but a common mistake to put it).
                        bool isTrailingBracketsHaveBeenRemoved = false;
                        // A different instance comes back only when a trailing [] was stripped, as
                        // in t.tags[] = 'x'; that case is then stored as a one-value array, like
                        // IN ('x').
                        if (!object.ReferenceEquals(eLeftWithoutTrailingBrackets, eLeft))
                        {
                            isTrailingBracketsHaveBeenRemoved = true;
                            eLeft = eLeftWithoutTrailingBrackets;
                        }

                        ZalviRo.D7Sql.SqlBrowserEnv.OneTableAndOneAlias table = env.FindTableOwningColumn(eLeft, true);
                        bool isArgument = env.ArgumentHlp.IsArgument(table.Name + ".");
                        if (isArgument)
                        {
                            // argument is "=" basic things
                            if (rootIsORSearchCondition && encounteredOneNonArgument)
                            {
                                throw new Exception("can't mix argument and non argument criterias in OR");
                            }
                            encounteredOneArgument = true;
                            CheckIfFieldTolerated(eLeft, cell);

                            if ("=" != op.ToString().Trim()) { throw new Exception("Unsupported operator (" + op.ToString() + ") in predicat."); }
                            // The right side must be a constant or a unary-operator expression;
                            // other kinds throw.
                            if (!eRight.IsKindOf("clSQLConstBase")
                                && !eRight.IsKindOf("clSQLExprUnaryOperator")
                                )
                            {
                                throw new Exception("Unsupported cell type " + eRight.GetClassName() + " in predicat right expression.");
                            }

                            string strTreatedData;
                            // A unary expression keeps its full text, while a constant is unquoted
                            // first, so 'abc' gives abc.
                            if (eRight.IsKindOf("clSQLExprUnaryOperator"))
                            {
                                strTreatedData = eRight.ToString();
                            }
                            else
                            {
                                strTreatedData = Data.Helper.UnquoteStringIfNeeded(eRight.ToString());
                            }
                            // With stripped brackets the value joins the array store like an IN
                            // list; otherwise the field and a SingleValue holding the text go
                            // straight into the current criteria as a left and right predicate
                            // pair.
                            if (isTrailingBracketsHaveBeenRemoved)
                            {
                                string fieldname = Data.Helper.RemoveDelimiter(eLeft.clSQLColumnPath_GetName(), '"');
                                object[] values = new object[] { strTreatedData };
                                if (storeArrayValuesForParameters.AddValues(fieldname, values))
                                {
                                    fieldsAndCriterias.AddLeftFieldEqualPredicat(
                                        fieldname,
                                        table.Name,
                                        eLeft.clSQLColumnPath_GetPrefixListCopy());
                                }
                            }
                            else
                            {
                                fieldsAndCriterias.AddLeftFieldEqualPredicat(
                                    eLeft.clSQLColumnPath_GetName(),
                                    table.Name,
                                    eLeft.clSQLColumnPath_GetPrefixListCopy());
                                fieldsAndCriterias.AddRightFieldEqualPredicat(
                                    new SingleValue { Data = strTreatedData });
                            }

                            oneCellHolderData.ProcessSubCells = false;
                            cell = CellHolder.CreateCell("clSQLIgnore");
                        }
                    }
                }
                #endregion
            }
            else if (cell.IsKindOf("clSQLColumnPath"))
            {
                // This call passes no second argument and handles a null result: an unowned column
                // counts as non-argument without the mixing check. A found table marks the column
                // as argument or non-argument, and under an OR a non-argument column seen after an
                // argument throws.
                ZalviRo.D7Sql.SqlBrowserEnv.OneTableAndOneAlias table = env.FindTableOwningColumn(cell);
                bool isArgument = false;
                if (table == null) { encounteredOneNonArgument = true; }
                else
                {
                    isArgument = env.ArgumentHlp.IsArgument(table.Name + ".");

                    if (!isArgument)
                    {
                        if (rootIsORSearchCondition && encounteredOneArgument)
                        {
                            throw new Exception("can't mix argument and non argument criterias in OR");
                        }
                        encounteredOneNonArgument = true;
                    }
                    else { encounteredOneArgument = true; }
                }
            }
            else if (cell.IsKindOf("clSQLPathElementList")) { }
            else if (cell.IsKindOf("clSQLIdentifier2")) { }
            else if (cell.IsKindOf("clSQLCellAsIs"))
            {
                string strCellAsIs = cell.ToString().Trim().ToLower();
            }
            else if (cell.IsKindOf("clSQLConstString")) { }
            else if (cell.IsKindOf("clSQLCellInParenthesis")) { }
            else if (cell.IsKindOf("clSQLPredicatBetween"))
            {
                #region case between
                // BETWEEN has four sub-cells: the left expression, a test cell that must be
                // clSQLNotNull, then the low and high constants.
                SubCellsHolder subCells = cell.GetSubCells();
                if (4 != subCells.Count) { throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node."); }
                CellHolder leftPart = subCells[0];
                CellHolder testBetween = subCells[1];
                CellHolder inRightPartLow = subCells[2];
                CellHolder inRightPartHigh = subCells[3];

                CellHolder fieldPath = removeParenthesisAndGetColumnPath(leftPart);
                if (fieldPath == null) { throw new Exception("Unsupported cell type " + leftPart.GetClassName() + " in 'IN LIST' predicat left expression."); }
                leftPart = fieldPath;

                leftPart = manageArtificialArrayColumnPath(leftPart); // let's handle unusual situation... a path with [] at the end which is weird (not supposed to be there; but a common mistake to put it).
                ZalviRo.D7Sql.SqlBrowserEnv.OneTableAndOneAlias table = env.FindTableOwningColumn(leftPart, true);
                if (env.ArgumentHlp.IsArgument(table.Name + "."))
                {
                    if (rootIsORSearchCondition && encounteredOneNonArgument)
                    {
                        throw new Exception("can't mix argument and non argument criterias in OR");
                    }
                    encounteredOneArgument = true;
                    CheckIfFieldTolerated(leftPart, cell);

                    if (!testBetween.IsKindOf("clSQLNotNull")) { throw new Exception("Unsupported cell type " + testBetween.GetClassName() + " in 'BETWEEN' predicat."); }
                    object valueLow, valueHigh;
                    using (SetResetCultureInfo scci = new SetResetCultureInfo())
                    {
                        valueLow = getConstCellData(inRightPartLow, "in 'BETWEEN' predicat (low value)");
                        valueHigh = getConstCellData(inRightPartHigh, "in 'BETWEEN' predicat (high value)");

                        // Mixed int and double bounds are compared as doubles, and reversed bounds
                        // are swapped: BETWEEN 10 AND 2.5 compares 10.0 with 2.5 and stores Low
                        // 2.5, High 10. A null low bound is not IComparable, so no swap is tried
                        // for it.
                        object cmpLow = (valueLow is int && valueHigh is double) ? (object)Convert.ToDouble(valueLow) : valueLow;
                        object cmpHigh = (valueHigh is int && valueLow is double) ? (object)Convert.ToDouble(valueHigh) : valueHigh;
                        if (cmpLow is IComparable && ((IComparable)cmpLow).CompareTo(cmpHigh) > 0)
                        {
                            ZalviRo.dordelix.Misc.Helper.Swap<object>(ref valueLow, ref valueHigh);
                        }
                    }

                    // The range is stored under the unquoted field name; the field is registered
                    // as a left predicate only when AddRange returns true.
                    OneValueRange range = new OneValueRange { High = valueHigh, Low = valueLow };
                    string fieldname = Data.Helper.RemoveDelimiterIfNeeded(leftPart.clSQLColumnPath_GetName(), '"');
                    if (storeRangesForParameters.AddRange(fieldname, range))
                    {
                        fieldsAndCriterias.AddLeftFieldEqualPredicat(
                            fieldname,
                            table.Name,
                            leftPart.clSQLColumnPath_GetPrefixListCopy()
                            );
                    }

                    oneCellHolderData.ProcessSubCells = false;
                    cell = CellHolder.CreateCell("clSQLIgnore");
                }
                #endregion
            }
            return cell;
        }

        /// <summary>
        /// Builds a browser with no stores, so its own Browse counts as a first call and creates
        /// them; createNewBrowser uses this.
        /// </summary>
        public static SqlWhereBrowser CreateNewBrowser(LevelTreeNode levelTreeNode, SqlBrowserEnv env) { return new SqlWhereBrowser(env.ArgumentHlp); }

        /// <summary>
        /// Unlike CreateNewBrowser, the child shares this browser's stores by reference, so its
        /// Browse is not a first call and leaves generation to the outermost one; the tolerance
        /// state is set by the caller after creation.
        /// </summary>
        internal SqlBrowser internalCreateNewBrowser(LevelTreeNode levelTreeNode, SqlBrowserEnv env)
        {
            SqlWhereBrowser ret = new SqlWhereBrowser(argumentHlp);
            ret.storeArrayValuesForParameters = this.storeArrayValuesForParameters;
            ret.storeRangesForParameters = this.storeRangesForParameters;
            return ret;
        }
        /// <summary>
        /// Makes an env that shares the level-to-criteria map and whose current criteria is a fresh
        /// TablesFieldsAndCriterias, stored in that map under the node's full path; an existing
        /// entry for the same path is replaced.
        /// </summary>
        public static SqlBrowserEnv CreateNewEnv(LevelTreeNode levelTreeNode, SqlBrowserEnv browserEnv)
        {
            SqlBrowserEnv env = browserEnv;
            SqlBrowserEnv ret = new SqlBrowserEnv(env.ArgumentHlp)
            {
                MapLevel2FieldsAndCriterias = env.MapLevel2FieldsAndCriterias
            };
            TablesFieldsAndCriterias theTable = new TablesFieldsAndCriterias();
            string fullpath = levelTreeNode.FullPath;
            env.MapLevel2FieldsAndCriterias[fullpath] = theTable;
            ret.CurrentFieldsAndCriterias = theTable;
            return ret;
        }
        protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env) { return SqlWhereBrowser.CreateNewBrowser(levelTreeNode, (SqlBrowserEnv)env); }
        protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env) { return CreateNewEnv(levelTreeNode, (SqlBrowserEnv)env); }

        /// <summary>
        /// Hides rather than overrides the base Browse, so it runs only when called through a
        /// SqlWhereBrowser reference, as the AND and OR cases do after casting.
        /// </summary>
        public new CellHolder Browse(CellHolder cell, CellHolderBrowserEnv browserEnv)
        {
            SqlBrowserEnv browserEnv2 = (SqlBrowserEnv)browserEnv;
            // A null store marks the outermost call. Both stores are built on the current
            // criteria's right-predicate list, and GenerateSingleValueList and
            // GenerateValueRangeList run once, after the whole walk.
            bool fFirstCall = storeArrayValuesForParameters == null;
            if (fFirstCall)
            {
                storeArrayValuesForParameters = new StoreArrayValuesForParameters(browserEnv2.CurrentFieldsAndCriterias.RightFieldEqualPredicat);
                storeRangesForParameters = new StoreRangesForParameters(browserEnv2.CurrentFieldsAndCriterias.RightFieldEqualPredicat);
            }

            CellHolder r = base.Browse(cell, browserEnv2);

            if (fFirstCall)
            {
                storeArrayValuesForParameters.GenerateSingleValueList();
                storeRangesForParameters.GenerateValueRangeList();
            }

            return r;
        }
    }
}
