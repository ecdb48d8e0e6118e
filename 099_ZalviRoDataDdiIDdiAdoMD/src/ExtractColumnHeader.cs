/*
 * Declares the ADOMD driver's IExtractColumnHeader implementation, whose single GetFriendlyName
 * member takes a dimension or measure path string.
 */
using System;
using System.Text.RegularExpressions;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD
{
    internal class ExtractColumnHeader : IExtractColumnHeader
    {
        private static readonly Regex parser = new Regex(@"[\[]([^\]]+)[\]]", RegexOptions.Compiled);

        #region Public methods        
        public string GetFriendlyName(string dimensionOrMeasurePath)
        {
            throw new NotImplementedException();
        }        
        #endregion
    }
}
