/*
 * Gives profile stores a common base in which each IReadWriteConfig member is virtual and throws
 * NotImplementedException until a subclass overrides it. SetParameters is abstract, so each
 * concrete store defines how it is pointed at its target. The static factory returns an INI-backed
 * store bound to aliases.ini.
 */
using System;

namespace ZalviRo.Data.Ddi.Common
{
    public abstract class ReadWriteConfigBase : IReadWriteConfig
// ReSharper restore InconsistentNaming
    {
        /// <summary>
        /// The INI subclass takes the argument as its file name and rebuilds its Ini helper, which
        /// retargets an existing instance.
        /// </summary>
        public abstract void SetParameters(string INIOrNameSpaceOrSomeSpecificString);

        public static IReadWriteConfig GetDdiIReadWriteConfig()
        {
            // Each call builds a new store object; nothing is cached or shared between callers.
            return new ReadWriteConfigWithIni("aliases.ini");
        }

        #region IReadWriteConfig

        /// <summary>
        /// ReadWriteConfigWithEncryptionBase reads and writes crypted entries through this method
        /// and WriteProfileString, so a store that supports encryption must override both.
        /// </summary>
        public virtual string GetProfileString(string section, string entry, string def)
        {
            throw new NotImplementedException();
        }

        public virtual string GetProfileString(string section, string entry, string def, int size)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteProfileString(string section, string entry, string val)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// OneSourceConfiguration.LoadConfig reads DDI_Id and Secured through this method, so any
        /// store used there must override it.
        /// </summary>
        public virtual int GetProfileInt(string section, string entry, int def)
        {
            throw new NotImplementedException();
        }

        public virtual bool GetProfileBoolean(string section, string entry, bool def)
        {
            throw new NotImplementedException();
        }

        public virtual ulong GetProfileULong(string section, string entry, ulong def)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteProfileInt(string section, string entry, int val)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteProfileBoolean(string section, string entry, bool val)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This overload takes a bool under the WriteProfileInt name; the INI subclass writes it as
        /// WriteProfileBoolean does.
        /// </summary>
        public virtual void WriteProfileInt(string section, string entry, bool val)
        {
            throw new NotImplementedException();
        }

        public virtual string[] ReadSections()
        {
            throw new NotImplementedException();
        }

        public virtual string[] ReadSection(string section)
        {
            throw new NotImplementedException();
        }

        public virtual void RemoveSection(string section)
        {
            throw new NotImplementedException();
        }

        public virtual void RemoveEntry(string section, string entry)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteProfileULong(string section, string entry, ulong val)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteProfileULong(string section, string entry, bool hex, ulong val)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
