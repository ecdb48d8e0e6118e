namespace ZalviRo.Data.Ddi
{
    /// <summary>
    /// INI access of the drivers: a file name without folder is read in the DDI configuration folder
    /// (setting zalviro.data.ddi.config.path), where the ddi*.ini files stand.
    /// </summary>
    public class Ini : ZalviRo.Configuration.Common.Ini
    {
        public Ini()
        {
            PrivatePath = new Common.Configuration.Settings().GetProperty(Common.Configuration.Settings.ConfigDirectoryIniNameSpace);
        }
    }
}
