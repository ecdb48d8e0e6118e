/*
 * Declares a COM-visible contract for reading a setting value by its namespace string and writing
 * a value under that namespace.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace ZalviRo.Configuration.Common
{
    [ComVisible(true)]
    [Guid("4E68106E-BC8D-426F-BA78-EB34353457E4")]
    public interface ISettingProperty
    {
        string GetProperty(string NameSpace);
        void WriteProperty(string NameSpace, string value);
    }
} // namespace ZalviRo.Configuration.Common
