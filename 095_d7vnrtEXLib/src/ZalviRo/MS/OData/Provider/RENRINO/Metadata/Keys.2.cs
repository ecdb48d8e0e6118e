namespace ZalviRo.MS.OData.Provider.RENRINO.Metadata
{
    using System;

    using ZalviRo.Core.Strings;
    using ZalviRo.MS.OData.Misc;
    using ZalviRo.MS.OData.Metadata;

    using d7vnrtEXLib;

    /// <summary>
    /// Contient les constantes pour les paramètres OData (P_ODATA_).
    /// </summary>
    public static class Keys
    {
        // ==================================================================================
        #region Fields

        // Préfixe des paramètres internes à ZalviRo.MS.OData.Provider.RENRINO
        public const string P_ODATA = "P_ZALVIRO";
        /// <summary>
        /// Key and foreign-key prefixes are public so callers can scan parameter names; both share
        /// P_ODATA, so a KEY name never starts with the FKEY prefix or the reverse.
        /// </summary>
        public const string P_ODATA_KEY_ = P_ODATA + "_KEY_";
        public const string P_ODATA_FKEY_ = P_ODATA + "_FKEY_";
        private const string P_ODATA_ASSOCIATION_ = P_ODATA + "_ASSOCIATION_";

        #endregion Fields

        // ==================================================================================
        #region Static Methods

        public static string BuildP_ODATA_KEY(string key)
        {
            // The name is encoded so the built parameter name matches the form the query
            // parameters use; parsing does not decode it.
            return P_ODATA_KEY_ + FieldInfo.EncodeName(key);
        }

        public static string BuildP_ODATA_FKEY(string key)
        {
            return P_ODATA_FKEY_ + FieldInfo.EncodeName(key);
        }

        /// <summary>
        /// Permet de tester si le paramètre <paramref name="paramName"/> est un paramètre interne lié à une clé.
        /// <list type="bullet">
        /// <item>Types de valeur de retour: </item>
        /// <item>   - Le nom de la propriété décrite par le paramètre. </item>
        /// <item>   - null si le paramètre n'est pas un paramètre interne lié à une clé ou ne contient pas de nom de propriété. </item>
        /// </list>
        /// </summary>
        /// <param name="paramName">Le nom d'un paramètre Cursus.</param>
        public static string ParseP_ODATA_KEY(string paramName)
        {
            // Throws on a null paramName; the comparison is culture-sensitive because no
            // StringComparison is given.
            if (!paramName.StartsWith(Keys.P_ODATA_KEY_))
            {
                return null;
            }

            // Trimming means "P_ZALVIRO_KEY_  " yields null instead of a blank property name.
            string parsedValue = paramName.Substring(Keys.P_ODATA_KEY_.Length).Trim();

            if (string.IsNullOrWhiteSpace(parsedValue))
            {
                return null;
            }

            return parsedValue;
        }

        /// <summary>
        /// Permet de tester si le paramètre <paramref name="paramName"/> est un paramètre interne lié à une clé étrangère.
        /// <list type="bullet">
        /// <item>Types de valeur de retour: </item>
        /// <item>   - Le nom de la propriété décrite par le paramètre. </item>
        /// <item>   - null si le paramètre n'est pas un paramètre interne lié à une clé étrangère ou ne contient pas de nom de propriété. </item>
        /// </list>
        /// </summary>
        /// <param name="paramName">Le nom d'un paramètre Cursus.</param>
        public static string ParseP_ODATA_FKEY(string paramName)
        {
            if (!paramName.StartsWith(Keys.P_ODATA_FKEY_))
            {
                return null;
            }

            string parsedValue = paramName.Substring(Keys.P_ODATA_FKEY_.Length).Trim();

            if (string.IsNullOrWhiteSpace(parsedValue))
            {
                return null;
            }

            return parsedValue;
        }

        /// <summary>
        /// Permet de tester si le paramètre <paramref name="paramName"/> est un paramètre interne décrivant une association.
        /// <list type="bullet">
        /// <item>Types de valeur de retour: </item>
        /// <item>   - L'association décrite par le paramètre. </item>
        /// <item>   - null si le paramètre n'est pas un paramètre interne décrivant une association. </item>
        /// <item>   - Une exception si la valeur du paramètre ne respecte pas le format attendu. </item>
        /// </list>
        /// </summary>
        /// <param name="paramName">Le nom d'un paramètre Cursus.</param>
        public static Association ParseP_ODATA_ASSOCIATION(string paramName, string value, out string associationName, string defaultSourceEntityName = null)
        {
            associationName = null;

            // A null value yields null without reading the name, so associationName stays null
            // even for an association parameter.
            if (value == null)
            {
                return null;
            }

            if (!paramName.StartsWith(Keys.P_ODATA_ASSOCIATION_))
            {
                return null;
            }

            int index = paramName.IndexOf(Keys.P_ODATA_ASSOCIATION_);
            // The prefix was just checked to start the name, so index is 0 here; the remainder is
            // the association name.
            associationName = paramName.Substring(index + Keys.P_ODATA_ASSOCIATION_.Length);


            if (associationName.IsNullOrWhiteSpace())
            {
                return null;
            }

            string[] fields = value.Split(',');

            // Contrôles de base de la paramétrisation des fields
            // param = P_ODATA_ASSOCIATION_ + AssociationName = EntityType, Multiplicity, TargetEntityType, Key1, FKey1 [, Key2, FKey2, ... Key n, FKey n].
            if (fields.Length < 4)
            {
                throw new System.Exception(
                   $"The [{paramName}] parameter contains an invalid value [{value}].{Environment.NewLine}The expexted format is:{Environment.NewLine}" +
                    "[SourceEntity, ]Multiplicity, TargetEntity, SourceKey1, TargetKey1 [, SourceKey2, TargetKey2, ... SourceKey n, TargetKey n].");
            }

            string sourceEntityName;
            int n;
            // Odd field count means the source entity is given as the first field; even count
            // means it is omitted and defaultSourceEntityName is used. Example: "One, B, K1, FK1"
            // has 4 fields, so the default source is used.
            if ((fields.Length & 1) != 1)
            {
                if (defaultSourceEntityName == null)
                {
                    throw new Exception($"The [{paramName}] parameter with the value [{value}] cannot be used because a default source entity has not been specified.");
                }

                sourceEntityName = defaultSourceEntityName;
                // n = -1 shifts every index back one so fields[n + 1] is the multiplicity whether
                // or not the source entity field is present.
                n = -1;
            }
            else
            {
                sourceEntityName = fields[0].Trim();
                n = 0;
            }

            // Entité
            Multiplicity multiplicity = fields[n + 1].Trim().ToEnum<Multiplicity, MultiplicityForParse>(default(Multiplicity), true, false);
            string targetEntityName = fields[n + 2].Trim();

            Association association = new Association
            {
                SourceEntity = sourceEntityName,
                TargetEntity = targetEntityName,
                Multiplicity = multiplicity,
            };

            // i starts at 3 because, after the n offset, fields[n + 3] is the first source key;
            // pairs are read two at a time. With the leading source entity, 5 fields give one pair
            // at indexes 3 and 4; without it, 4 fields give one pair at indexes 2 and 3.
            for (int i = 3; i < fields.Length; i += 2)
            {
                Relation relation = new Relation()
                {
                    SourceKey = fields[n + i].Trim(),
                    TargetKey = fields[n + i + 1].Trim()
                };

                association.Relations.Add(relation);
            }

            return association;
        }

        #endregion Static Methods
    }
}
