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
                case 1: return "Query";
                case 2: return "Report";
                case 3: return "Pivot";
                case 4: return "Cube";
                case 5: return "DDI SQL";
                case 6: return "Reportbook";
                case 7: return "Cube connect";
                default: return "Item";
            }
        }
    }
}
