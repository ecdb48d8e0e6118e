using System.Windows.Forms;

namespace CyvoVio
{
    /// <summary>
    /// The main form of the report-project tool, reduced to what its dialogs read: the script
    /// settings they share, the options dialog and the label of an item type.
    /// </summary>
    public class Main : Form
    {
        public CScriptInfos m_ScriptInfos = new CScriptInfos();
        public OptionsDialog m_dlgOptions = new OptionsDialog();

        /// <summary>Caption of the item box of a dialog, from the project item's Type.</summary>
        public string PrjItemType2DialogLabel(int nType)
        {
            switch (nType)
            {
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemQuery: return "Query";
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemReport: return "Report";
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemPivot: return "Pivot";
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemCube: return "Cube";
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemDDISql: return "DDI SQL";
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemReportbook: return "Reportbook";
                case (int)d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemCubeConnect: return "Cube connect";
                default: return "Item";
            }
        }
    }
}
