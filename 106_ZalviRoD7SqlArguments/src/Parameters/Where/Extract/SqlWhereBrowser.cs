/*
 * Walks the cells of a WHERE clause while extracting parameters. A search condition is split into
 * its two operands, each browsed by a new SqlWhereBrowser, and only AND and OR are accepted
 * between them. Column paths go to the environment to find their owning table, a fixed set of
 * simple cell kinds is returned unchanged, and any other cell falls back to the base SqlBrowser.
 * Entering a level creates a fresh TablesFieldsAndCriterias, registers it in the shared level map
 * under the level's full path, and makes it current in the new environment.
 */
using System;
using System.Collections.Generic;
using ZalviRo.SqlCells;

using ZalviRo.SqlCells.Wrapper;
using ZalviRo.SqlCells.Creator;
using ZalviRo.SqlCells.Extractor;

using ZalviRo.Data;
using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.D7Sql.Arguments.Parameters.Helper.ManageSqlToken;
using ZalviRo.D7Sql.Arguments.Parameters.Where.Helper.ManageFieldStatement;


namespace ZalviRo.D7Sql.Arguments.Parameters.Where.Extract
	{
	class SqlWhereBrowser : SqlBrowser
		{
		public SqlWhereBrowser(IArgumentsHelper argumentHlp) : base(argumentHlp) { }

		protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
			{
			SqlBrowserEnv env = (SqlBrowserEnv)browserEnv;
			TablesFieldsAndCriterias curTableFieldsAndCriteria = env.CurrentFieldsAndCriterias;

			cell.GetClassNameDebug();
			// Null cells are returned untouched, before any kind checks.
			if (cell.IsNull())
				{
				return cell;
				}

			if (cell.IsKindOf("clSQLSearchCondition"))
				{
				ZalviRo.SqlCells.Helper.ShowCell(cell, 2);

				// A search condition must have exactly three parts: left operand, operator, right
				// operand; any other shape is rejected.
				List<CellHolder> l = (List<CellHolder>)cell.GetSubCells();
				if (l.Count != 3) throw new Exception("Unexpected number of subcells in " + cell.GetClassName() + " node.");

				// The operator text is trimmed and lower-cased, so " AND " and "and" compare
				// equal.
				String op = l[1].ToString().Trim().ToLower();

				CellHolder leftOperand = l[0];
				CellHolder rightOperand = l[2];

				leftOperand.CreateCopy();
				rightOperand.CreateCopy();

				bool leftIsCellInParenthesis  = leftOperand.IsKindOf("clSQLCellInParenthesis") || leftOperand.IsKindOf("clSQLCellExprInParenthesis");
				bool rightIsCellInParenthesis = rightOperand.IsKindOf("clSQLCellInParenthesis") || leftOperand.IsKindOf("clSQLCellExprInParenthesis");

				// Each operand gets its own browser but both share the same environment, so tables
				// found in either operand are recorded against the current level.
				leftOperand  = ((SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env)).Browse(leftOperand, browserEnv);
				rightOperand = ((SqlWhereBrowser)internalCreateNewBrowser(env.RootTreeNode, env)).Browse(rightOperand, browserEnv);

				// The operator is checked after both operands are browsed, so an unsupported
				// operator is reported only after the operands have already updated the
				// environment.
				if (op != "or" && op != "and")
					{
					throw new Exception("Unsupported operator [" + op + "]");
					}
				}
			else if (cell.IsKindOf("clSQLColumnPath"))
				{
				// The cell itself is returned unchanged; only the environment records the column's
				// owning table.
				env.FindTableOwningColumn(cell);
				}
			else if (!(
					cell.IsKindOf("clSQLPathElementList") ||
					cell.IsKindOf("clSQLIdentifier2") ||
					cell.IsKindOf("clSQLCellAsIs") ||
					cell.IsKindOf("clSQLConstString") ||
					cell.IsKindOf("clSQLCellAsIs") ||
					cell.IsKindOf("clSQLPredicatBinaryOperator") ||
					cell.IsKindOf("clSQLSelectOptions") ||
					cell.IsKindOf("clSQLCellInParenthesis")
					))
				{
				return base.ManageD7SQLCell(env, oneCellHolderData, cell);
				}

			return cell;
			}

		public static ZalviRo.D7Sql.SqlBrowser CreateNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
			{
			return new SqlWhereBrowser(((SqlBrowserEnv)browserEnv).ArgumentHlp);
			}

		/// <summary>
		/// Builds the new browser from this browser's own argument helper, not the one on the
		/// environment.
		/// </summary>
		internal ZalviRo.D7Sql.SqlBrowser internalCreateNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
			{
			return new SqlWhereBrowser(argumentHlp);
			}



		/// <summary>
		/// The new environment shares the level map with the current one, so the entry written here
		/// is visible to both. Visiting a level again replaces its earlier entry.
		/// </summary>
		public static ZalviRo.D7Sql.SqlBrowserEnv CreateNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
			{
			SqlBrowserEnv curBaseSqlBrowserEnv = (SqlBrowserEnv)browserEnv;
			SqlBrowserEnv newBaseSqlBrowserEnv = new SqlBrowserEnv(curBaseSqlBrowserEnv.ArgumentHlp);
			newBaseSqlBrowserEnv.MapLevel2FieldsAndCriterias = curBaseSqlBrowserEnv.MapLevel2FieldsAndCriterias;
			TablesFieldsAndCriterias newTablesFieldsAndCriterias = new TablesFieldsAndCriterias();
			String currentLevel = levelTreeNode.FullPath;
			curBaseSqlBrowserEnv.MapLevel2FieldsAndCriterias[currentLevel] = newTablesFieldsAndCriterias;
			newBaseSqlBrowserEnv.CurrentFieldsAndCriterias = newTablesFieldsAndCriterias;
			return newBaseSqlBrowserEnv;
			}


		/// <summary>
		/// These overrides route nested browsers and environments through the static factories
		/// above.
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
		/// The environment is cast to SqlBrowserEnv first, so any other environment type throws
		/// InvalidCastException before browsing starts.
		/// </summary>
		public CellHolder Browse(CellHolder cell, CellHolderBrowserEnv browserEnv)
			{
			SqlBrowserEnv env = (SqlBrowserEnv)browserEnv;
			return base.Browse(cell, (CellHolderBrowserEnv) env);
			}
		}
	}
