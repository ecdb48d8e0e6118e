using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.Unsafe
{
    /// <summary>
    /// The variants a driver hands its host through GetInfo, and the reading of them back
    /// (GetInfo 30000: connection infos; 20005: one small-parser form), and the lookup of a
    /// language-specific source-functions file.
    /// </summary>
    public partial class Helpers
    {
        /// <summary>
        /// Connection infos as a variant array: driver id, min level, max level, separators,
        /// parser delimiters, parser forms (one short[] each), forms levels, capabilities (one uint
        /// per CapabilitySource property, in declaration order).
        /// </summary>
        public static object BuildDdiConnectionInfoVariant(DdiConnectionInfos infos)
        {
            var rules = infos.ParserRules ?? new DdiSmallParserRules();
            var capabilities = infos.Capabilities ?? new CapabilitySource();
            return new object[]
            {
                (short)infos.DDIId,
                infos.MinLevel,
                infos.MaxLevel,
                new string(infos.Separators ?? new char[0]),
                new string(rules.Delimiters ?? new char[0]),
                rules.Forms.Select(f => (object)f.Select(c => (short)c).ToArray()).ToArray(),
                rules.FormsLevel.ToArray(),
                capabilityProperties().Select(p => Convert.ToUInt32(p.GetValue(capabilities, null))).ToArray()
            };
        }

        /// <summary>
        /// Reads back what BuildDdiConnectionInfoVariant built.
        /// </summary>
        public static DdiConnectionInfos BuildDdiConnectionInfoFromVariant(object variant)
        {
            var values = variant as object[];
            if (values == null || values.Length < 8)
                throw new ArgumentException("Not a DDI connection infos variant.", "variant");
            var infos = new DdiConnectionInfos
            {
                DDIId = (DdiConnectionInfos.DdiIds)Convert.ToInt16(values[0]),
                MinLevel = Convert.ToInt32(values[1]),
                MaxLevel = Convert.ToInt32(values[2]),
                Separators = ((string)values[3]).ToCharArray(),
            };
            infos.ParserRules.Delimiters = ((string)values[4]).ToCharArray();
            infos.ParserRules.Forms = ((object[])values[5]).Select(f =>
            {
                var form = new DdiSmallParserRules.OneForm();
                form.AddRange(((short[])f).Select(c => (DdiSmallParserRules.SParserConst)c));
                return form;
            }).ToList();
            infos.ParserRules.FormsLevel = ((int[])values[6]).ToList();
            var capabilities = (uint[])values[7];
            var properties = capabilityProperties();
            for (int i = 0; i < properties.Length && i < capabilities.Length; i++)
                properties[i].SetValue(infos.Capabilities, Enum.ToObject(properties[i].PropertyType, capabilities[i]), null);
            return infos;
        }

        /// <summary>
        /// The small-parser form number <paramref name="index"/> as a short[] of SParserConst codes.
        /// </summary>
        public static object BuildOneFormVariant(DdiConnectionInfos infos, uint index)
        {
            return infos.ParserRules.Forms[(int)index].Select(c => (short)c).ToArray();
        }

        /// <summary>
        /// The file <paramref name="fullPath"/> (a base name ending with "_") + <paramref name="extension"/>,
        /// preferring the copy for the current UI language (primary language id in hex, e.g. "9" English,
        /// "C" French, "A" Spanish), then the "ANSI" copy, then the plain name.
        /// </summary>
        public static string FindFileAccordingToLCIDGivenFullPath(string fullPath, string extension)
        {
            int primaryLanguage = CultureInfo.CurrentUICulture.LCID & 0x3FF;
            foreach (var suffix in new[] { primaryLanguage.ToString("X"), "ANSI" })
            {
                string candidate = fullPath + suffix + extension;
                if (System.IO.File.Exists(candidate))
                    return candidate;
            }
            return fullPath + extension;
        }

        private static System.Reflection.PropertyInfo[] capabilityProperties()
        {
            return typeof(CapabilitySource).GetProperties().Where(p => p.CanRead && p.CanWrite && p.PropertyType.IsEnum).OrderBy(p => p.MetadataToken).ToArray();
        }
    }
}
