/*
 * Implements the profile store over one INI target by forwarding each call to a
 * ZalviRo.Configuration.Common.Ini helper, with the stored INI string passed as the file argument.
 * Crypted entries come from the base class, which calls the overridden GetProfileString and
 * WriteProfileString here. Booleans are written as the integers 1 or 0.
 */
using System;
using Environment = System.Environment;

namespace ZalviRo.Data.Ddi.Common
{
    // ReSharper disable InconsistentNaming
    public class ReadWriteConfigWithIni : ReadWriteConfigWithEncryptionBase, IReadWriteConfigWithEncryption
    {
        /// <summary>
        /// This is the target passed to every Ini call. The one-argument constructor or
        /// SetParameters sets it. After the parameterless constructor it stays null until
        /// SetParameters is called.
        /// </summary>
        private string INI;

        private ZalviRo.Configuration.Common.Ini ini;


        /// <summary>
        /// GetDdiIReadWriteConfig constructs with "aliases.ini".
        /// </summary>
        public ReadWriteConfigWithIni(string INI)
        {
            this.INI = INI;
            this.ini = new ZalviRo.Configuration.Common.Ini();
        }

        public ReadWriteConfigWithIni()
        {
            this.ini = new ZalviRo.Configuration.Common.Ini();
        }

        /// <summary>
        /// Replaces both the target and the Ini helper, so every later call goes to the new file.
        /// </summary>
        public override void SetParameters(string INI)
        {
            this.INI = INI;
            this.ini = new ZalviRo.Configuration.Common.Ini();
        }

        public override string GetProfileString(string section, string entry, string def)
        {
            return ini.GetProfileString(section, entry, def, this.INI);
        }

        public override string GetProfileString(string section, string entry, string def, int size)
        {
            // The Ini call takes size after the file name, unlike the interface order.
            return ini.GetProfileString(section, entry, def, INI, size);
        }

        public override ulong GetProfileULong(string section, string entry, ulong def)
        {
            return ini.GetProfileULong(section, entry, def, INI);
        }

        public override void WriteProfileString(string section, string entry, string val)
        {
            ini.WriteProfileString(section, entry, val, this.INI);
        }

        public override int GetProfileInt(string section, string entry, int def)
        {
            return ini.GetProfileInt(section, entry, def, this.INI);
        }

        public override bool GetProfileBoolean(string section, string entry, bool def)
        {
            return ini.GetProfileBoolean(section, entry, def, this.INI);
        }

        public override void WriteProfileInt(string section, string entry, int val)
        {
            ini.WriteProfileInt(section, entry, val, this.INI);
        }

        public override void WriteProfileInt(string section, string entry, bool val)
        {
            // Routes the bool overload through WriteProfileBoolean, so both overloads store the
            // same 1 or 0.
            WriteProfileBoolean(section, entry, val);
        }

        public override void WriteProfileBoolean(string section, string entry, bool val)
        {
            ini.WriteProfileInt(section, entry, val == true ? 1 : 0, this.INI);
        }

        public override void WriteProfileULong(string section, string entry, ulong val)
        {
            ini.WriteProfileULong(section, entry, val, this.INI);
        }

        public override void WriteProfileULong(string section, string entry, bool hex, ulong val)
        {
            // The Ini call takes val before hex, the reverse of this method's parameter order.
            ini.WriteProfileULong(section, entry, val, hex, this.INI);
        }

        public override string[] ReadSections()
        {
            return ini.ReadSections(this.INI);
        }

        public override string[] ReadSection(string section)
        {
            return ini.ReadSection(section, this.INI);
        }

        public override void RemoveSection(string section)
        {
            ini.RemoveSection(section, this.INI);
        }

        public override void RemoveEntry(string section, string entry)
        {
            ini.RemoveEntry(section, entry, this.INI);
        }
    }
}
