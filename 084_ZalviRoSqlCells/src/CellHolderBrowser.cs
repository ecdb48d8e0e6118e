using ZalviRo.SqlCells.Wrapper;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.SqlCells
{
    /// <summary>
    /// Data passed to ManageCell()
    /// </summary>
    public class OneCellHolderData
    {
        /// <summary>
        /// By default ={true}.
        /// If the user wants to browse he subcells of the subcell he is manipulating, pass TRUE. ( False otherwise)
        /// </summary>
        public bool ProcessSubCells { get { return processSubCells; } set { processSubCells = value; } }
        private bool processSubCells = true;


        /// <summary>
        /// This is the list of the subcells of the current cell that shall not be browsed by the browser.
        /// The reason is we may need brosing this subcell by callback processing with the tool, because of some particularities
        /// his cell has.
        /// </summary>
        public Dictionary<int,int> MapSubCellsToIgnore { get { return mapSubCellsToIgnore; } }
        private Dictionary<int, int> mapSubCellsToIgnore = new Dictionary<int, int>();

        public OneCellHolderData()
        {

        }

        public void AddSubCellsToIgnore(int index)
        {
            // The value is never read; only the key matters, and adding the same index twice
            // leaves one entry.
            mapSubCellsToIgnore[index] = 1;
        }
    }



    /// <summary>
    /// Abstract class for browsing.
    /// Hint: because of callbacks, you need to define a class CellBrowserTool which derives from this class
    /// and implement CellBrowserTool.ManageCell().
    /// </summary>
    public abstract class CellHolderBrowser
    {
        public CellHolderBrowser()
        {
            // Null cells are skipped by default, so ManageCell only sees them when this is set to
            // false.
            DontManageNullCells = true;
        }

        /// <summary>
        /// Main browsing function.
        /// At any type during the call of the main callback ManageCell(), th user may want to set StopBrowsing( true )
        /// so as to stop browsing the cells.
        /// </summary>
        /// <param name="cell">The root cell of the browsing</param>
        /// <returns>the initial root cell, which may have been modified during the browsing</returns>
        public CellHolder Browse( CellHolder cell, CellHolderBrowserEnv env )
        {
            return Browse( cell, env, true );
        }

        /// <summary>
        /// With doCallBackOn1stCell false the root is kept as given and only its subcells go
        /// through ManageCell; subcells always get the callback.
        /// </summary>
        public CellHolder Browse( CellHolder cell, CellHolderBrowserEnv env, bool doCallBackOn1stCell)
        {
            // A fresh data object per cell, so skip flags and ignored indexes set for one cell
            // never leak into its siblings or children.
            OneCellHolderData oneCellHolderData = newOneCellHolderData();
            CellHolder newcell;

            bool bNullCell = false;
            if( cell != null )
            {
                bNullCell = cell.IsNull();
            }

            // Call the main callback for this cell.
            if( doCallBackOn1stCell )
            {
                // We call the callback only if this cell is not null, or if null cells are to be managed
                if( !bNullCell || DontManageNullCells == false )
                {
                    // The callback may return a different cell; its subcells, not the old ones,
                    // are browsed next.
                    newcell = ManageCell(env, oneCellHolderData, cell);
                }
                else
                {
                    newcell = cell;
                }
            }
            else
            {
                newcell = cell;
            }



            // main callback has been called - browse subcells

            if ((!newcell.IsNull()) &&
                (oneCellHolderData.ProcessSubCells) &&
                (stopBrowsing==false)
               ) 
            {
                // Subcells are browsed only when the callback left ProcessSubCells true and no
                // stop was requested.
                SubCellsHolder subCells = newcell.GetSubCells();

                // Process each subcell of this cell
                for (int i = 0; i < subCells.Count; ++i)
                {
                    // Indexes registered through AddSubCellsToIgnore are left as they are, neither
                    // browsed nor replaced.
                    if( oneCellHolderData.MapSubCellsToIgnore.ContainsKey(i) == false )
                    {
                        CellHolder oldsubcell = subCells[i];
                        CellHolder newsubcell;

                        // call subcell processing
                        newsubcell = Browse(oldsubcell, env);

                        // The replacement is stored even when it is the same cell, so the
                        // written-back list keeps every position.
                        subCells[i] = newsubcell;

                        // Writing back after each subcell costs more, but a stop leaves the parent
                        // already holding every change made so far.
                        if ( (needSetSubCellsAtEachSubCell) || (stopBrowsing) )
                        {
                            newcell.SetSubCells(subCells);
                        }
                        if (stopBrowsing)
                        {
                            // The stop flag is shared by the whole walk, so each enclosing level
                            // also stops after this one returns.
                            break;
                        }
                    }
                }

                // Default path: one write-back after the loop instead of one per subcell.
                if ( !needSetSubCellsAtEachSubCell )
                {
                    newcell.SetSubCells(subCells);
                }

            }

            return newcell;
        }

        public void SetStopBrowsing( bool b)
        {
            StopBrowsing = b;
        }

        public bool StopBrowsing
        {
            get
            {
                return stopBrowsing;
            }
            set
            {
                stopBrowsing = value;
            }
        }

        public bool NeedSetSubCellsAtEachSubCell
        {
            get
            {
                return needSetSubCellsAtEachSubCell;
            }
            set
            {
                needSetSubCellsAtEachSubCell = value;
            }
        }

       

        /// <summary>
        /// Attribut to specify if null cells should be processd by Browse() or ... not.
        /// By default = true: null cells are not passed to ManageCell().
        /// </summary>
        public bool DontManageNullCells { get; set; }

        protected abstract CellHolder ManageCell( CellHolderBrowserEnv env, OneCellHolderData oneCellHolderData, CellHolder cell);

        // by default ={false}. stop browsing as soon as possible.
        protected bool stopBrowsing;

        // This should not be default (default value = false) cause this is slow, because we always have to set subcells.
        protected bool needSetSubCellsAtEachSubCell;

        /// <summary>
        /// Override to hand ManageCell a derived data type with extra per-cell options.
        /// </summary>
        protected virtual OneCellHolderData newOneCellHolderData()
        {
            return new OneCellHolderData();
        }
    }
}
