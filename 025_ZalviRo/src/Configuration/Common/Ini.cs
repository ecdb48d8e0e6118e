using ZalviRo.Core.Win32;

namespace ZalviRo.Configuration.Common
{
    /// <summary>
    /// INI access rooted at the RENRINO program-data folder. Each write converts the target file to
    /// UTF-16 first.
    /// </summary>
    public class Ini : ZalviRo.Core.Win32.Ini
    {
        public Ini()
        {
            PrivatePath = new SettingsFolders().GetRENRINOProgramDataFolder();
        }

        public override void WriteProfileString(string section, string entry, string val, string ini)
        {
            // Must run before the base write. Once the file has the UTF-16 BOM, the profile API
            // writes Unicode text, not ANSI.
            UnicodeINIHelper.MakeUnicode(buildIniPath(ini));
            base.WriteProfileString(section, entry, val, ini);
        }

        /// <summary>
        /// Builds a temporary instance only to read the path set by the constructor.
        /// </summary>
        public static string GetPrivatePath()
        {
            return (new Ini()).PrivatePath;
        }
    }
}
