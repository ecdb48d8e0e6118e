/*
 * Declares the COM-visible contract for a sectioned profile store. Getters take a default value
 * def, writers store string, int, boolean and unsigned 64-bit values, and sections and entries can
 * be listed and removed.
 */
using System;
using System.Runtime.InteropServices;


namespace ZalviRo.Data.Ddi.Common
{
    [ComVisible(true)] // View class in IDE
    [Guid("219BD01F-09F7-4E8D-A23F-1688664AE3D6")]
    public interface IReadWriteConfig
    {
        string GetProfileString(string section, string entry, string def);
        string GetProfileString(string section, string entry, string def, int size);
        void WriteProfileString(string section, string entry, string val);
        int GetProfileInt(string section, string entry, int def);
        bool GetProfileBoolean(string section, string entry, bool def);
        UInt64 GetProfileULong(string section, string entry, UInt64 def);
        void WriteProfileInt(string section, string entry, int val);
        void WriteProfileBoolean(string section, string entry, bool val);
        /// <summary>
        /// Takes a bool despite the Int name.
        /// </summary>
        void WriteProfileInt(string section, string entry, bool val);
        void WriteProfileULong(string section, string entry, UInt64 val);
        /// <summary>
        /// ReadWriteConfigWithIni passes hex to its Ini helper after the value.
        /// </summary>
        void WriteProfileULong(string section, string entry, bool hex, UInt64 val);
        string[] ReadSections();
        string[] ReadSection(string section);
        void RemoveSection(string section);
        void RemoveEntry(string section, string entry);
    }
}
