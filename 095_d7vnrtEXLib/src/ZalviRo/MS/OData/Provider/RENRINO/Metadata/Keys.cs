/*
 * Defines the parameter-name prefixes that mark a query's key fields, foreign keys and
 * associations, and converts between those names and what they describe. The Build methods put a
 * prefix in front of an encoded field name. The key Parse methods strip the prefix, trim the rest,
 * and return null when the prefix is absent or nothing is left. ParseP_ODATA_ASSOCIATION also
 * reads the parameter's comma-separated value into an Association with its source-to-target key
 * pairs.
 */
using ZalviRo.Core.Strings;
using ZalviRo.MS.OData.Metadata;
using System;

namespace ZalviRo.MS.OData.Provider.RENRINO.Metadata
{
    public static class Keys
    {
        public const string P_ODATA = "P_ZALVIRO";
        public const string P_ODATA_KEY_ = "P_ZALVIRO_KEY_";
        public const string P_ODATA_FKEY_ = "P_ZALVIRO_FKEY_";
        private const string P_ODATA_ASSOCIATION_ = "P_ZALVIRO_ASSOCIATION_";

        /// <summary>
        /// The field name is passed through FieldInfo.EncodeName before the prefix is added.
        /// ParseP_ODATA_KEY does not reverse that, so it returns the encoded form.
        /// </summary>
        public static string BuildP_ODATA_KEY(string key)
        {
            return P_ODATA_KEY_ + FieldInfo.EncodeName(key);
        }
        public static string BuildP_ODATA_FKEY(string key)
        {
            return P_ODATA_FKEY_ + FieldInfo.EncodeName(key);
        }
        /// <summary>
        /// The prefix match is case-sensitive. The text after the prefix is returned trimmed but
        /// otherwise as is.
        /// </summary>
        public static string ParseP_ODATA_KEY(string paramName)
        {
            if (!paramName.StartsWith(P_ODATA_KEY_))
            {
                return null;
            }
            var decodedKey = paramName.Substring(P_ODATA_KEY_.Length).Trim();
            if (String.IsNullOrWhiteSpace(decodedKey))
            {
                return null;
            }
            return decodedKey;
        }

        public static string ParseP_ODATA_FKEY(string paramName)
        {
            if (!paramName.StartsWith(P_ODATA_FKEY_))
            {
                return null;
            }
            var decodedFKey = paramName.Substring(P_ODATA_FKEY_.Length).Trim();
            if (String.IsNullOrWhiteSpace(decodedFKey))
            {
                return null;
            }
            return decodedFKey;
        }
        /// <summary>
        /// Returns null when the value is null, the name lacks the prefix, or the name after the
        /// prefix is blank; in the blank case associationName is left as that blank text. With five
        /// parts, "Customers, 1, Orders, CustomerID, CustomerID", offset is 0 and the relation is
        /// read from parts 3 and 4. With four parts, "1, Orders, CustomerID, CustomerID", offset is
        /// -1 and the default source is used. The multiplicity text is parsed through
        /// MultiplicityForParse, with Multiplicity.Unknown passed as the default.
        /// </summary>
        public static Association ParseP_ODATA_ASSOCIATION(string paramName, string value, out string associationName, string defaultSourceEntityName = null)
        {
            associationName = null;
            if (value == null)
            {
                return null;
            }
            if (!paramName.StartsWith(P_ODATA_ASSOCIATION_))
            {
                return null;
            }
            // StartsWith has already passed, so i is 0 here.
            int i = paramName.IndexOf(P_ODATA_ASSOCIATION_);
            associationName = paramName.Substring(i + P_ODATA_ASSOCIATION_.Length);
            if (associationName.IsNullOrWhiteSpace())
            {
                return null;
            }
            //associationName = association, SourceEntity, Multiplicity, TargetEntity [, SourceKey1, TargetKey1 [, SourceKey2, TargetKey2, ... SourceKey n, TargetKey n]]
            //result = association, Customers, 1, Orders, CustomerID, CustomerID

            //associationName = association, Multiplicty, TargetEntity [, SourceKey1 [, SourceKey2, ... SourceKey n ]]
            //result = association, "Customers" (default source entity), 1, Orders, CustomerID


            var strList = value.Split(new char[] { ',', });
            // Fewer than four parts cannot hold a multiplicity, a target entity and one key pair,
            // so this throws a plain Exception quoting both the name and the value.
            if (strList.Length < 4)
            {
                throw new Exception("The [" + paramName + "] parameter contains an invalid value [" + value + "]."
                    + Environment.NewLine + "The expexted format is:"
                    + Environment.NewLine + "[SourceEntity, ]Multiplicity, TargetEntity, SourceKey1, TargetKey1 [, SourceKey2, TargetKey2, ... SourceKey n, TargetKey n].");
            }
            string sourceEntity;
            int offset;
            // An odd part count means the source entity is included; an even count means it was
            // left out, and everything is then read one position earlier.
            if ((strList.Length & 1) != 1)
            {
                //source entity has been omitted
                if (defaultSourceEntityName == null)
                {
                    throw new Exception("The [" + paramName + "] parameter with the value [" + value
                        + "] cannot be used because a default source entity has not been specified.");
                }
                sourceEntity = defaultSourceEntityName;
                offset = -1;
            }
            else
            {
                sourceEntity = strList[0].Trim();
                offset = 0;
            }
            var multiplicityStr = strList[offset + 1].Trim();
            var multiplicity = multiplicityStr.ToEnum<Multiplicity, MultiplicityForParse>(Multiplicity.Unknown, true, false);
            var targetEntity = strList[offset + 2].Trim();

            var association = new Association
            {
                SourceEntity = sourceEntity,
                TargetEntity = targetEntity,
                Multiplicity = multiplicity,
            };


            for (int j = 3; j < strList.Length; j += 2)
            {
                var relation = new Relation
                {
                    SourceKey = strList[offset + j + 0].Trim(),
                    TargetKey = strList[offset + j + 1].Trim(),
                };
                association.Relations.Add(relation);
            }
            return association;
        }
    }
}
