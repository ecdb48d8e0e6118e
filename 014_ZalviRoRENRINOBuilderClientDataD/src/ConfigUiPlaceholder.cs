/*
 * Declares an empty public class in the UI namespace. It has no members, no state and no
 * behaviour.
 */
using System.Windows.Forms;

using ZalviRo.TabularData.Ddi.IDdi;
using ZalviRo.TabularData;
using ZalviRo.Data.Ddi;

using ZalviRo.ggotools;
using ZalviRo.ggotools.Validation;
using ZalviRo.ggotools.Forms;
using ZalviRo.ggotools.Files;
using ZalviRo.ggotools.Gui.Misc;

using ZalviRo.RENRINO.Builder.Client.TabularData.Provider;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Settings;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI
{
    public class ConfigUiPlaceholder
    {
    }
}
