using ZalviRo.dordelix.Collections;
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Paths
{
    /// <summary>
    /// Une PathMap associe à un nom de valeur côté local de l'arbre la valeur équivalente en distant.
    /// 
    /// Par exemple, telel definition d'arbre local:
    /// 
    /// <level name="AR_INGE">
    ///		<level name="PERSONA">
    ///			<level name="PERSONA_NAT">
    ///				<field name="NAT_ID" database_name="NAT" is_id="yes" />
    ///				<criteria name="NAT_CRIT">NAT.NAT_CODE='FR8'</criteria>
    ///			</level>
    ///			<level name="PERSONA_JUR">
    ///				<field name="JUR_ID" database_name="JUR" idref="AR_INGE.PERSONA.PERSONA_NAT.NAT_ID" />
    ///			</level>
    ///		</level>
    ///	</level>
    ///	
    ///	Correspond à cette definition de l'arbre de la DB Distante 
    ///	
    ///<level name="PPormutil">
    ///		<level name="Natpers">
    ///			<field name="S_NAPE_Pkey" database_name="NAT" is_id="yes" />
    ///			<criteria name="NAT_CRIT">NAT.NAT_COD='FR8'</criteria>
    ///		</level>
    ///		<level name="Juridpers">
    ///			<field name="S_JUPE_Pkey" database_name="JUR" idref="AR_INGE.PERSONA.PERSONA_NAT.NAT_ID" />
    ///		</level>
    ///	</level>
    ///	
    ///	On va obtenir au niveau d'un nom de Level donné (ici <level name="Juridpers"/>)
    ///	les Maps d'interainféance qu'il faut appliquer pour le nom de table de la base distante
    ///	
    ///	Ici on aurait par exemple
    ///	PathMapEntry("Natpers","PERSONA_NAT") qui veut dire que dans la definition de java de la base de données,
    ///	la table "PERSONA_NAT" correspond à PathMapEntry "Natpers" de la base de données local
    ///	
    ///	De meme, pour les colonnes
    ///	PathMapEntry("AR_INGE.PERSONA.PERSONA_NAT.NAT_ID", "PPormutil.Natpers.S_NAPE_Pkey") qui veut dire que dans AR_INGE,
    ///	la colonne NAT_ID est mappé sur PPormutil.Natpers.S_NAPE_Pkey cote base de donnee
    ///	
    ///	Ces ponderations de nommage sur les noms sont appliqués lors des selections (à la fois dans les colonnes et dans les conditions where)
    ///	
    ///	Les paths utilisés pour mapper les valeurs sont les FullPath pour les levels et les criteria ("PERSONA_NAT" ici) et des REFIDS pour 
    ///	les fields. Un REFID est un Path spécifique pour identifier un field de facon unique (pour s'affranchir des nom de liens).
    /// </summary>
    public class MapLevelTree2PathMaps : Dictionary<string, PathMaps>
    {

    }

    /// <summary>
    /// Holds the name maps for one level of the tree. Lookups use the dictionary indexer, so a name
    /// absent from a map throws KeyNotFoundException rather than passing through unchanged.
    /// </summary>
    public class PathMaps
    {
        /// <summary>
        /// Association de DataBaseName vers RealName
        /// </summary>
        Dictionary<string, string> mapDatabaseName2RealName = new Dictionary<string, string>();

        /// <summary>
        /// Association de RealName vers DataBaseName
        /// </summary>
        Dictionary<string, string> mapRealName2DatabaseName = new Dictionary<string, string>();

        /// <summary>
        /// Association de ColRealName vers ColDataBaseName (en general XXX_YYY est PREFIXxxx.ZZZ)
        /// </summary>
        Dictionary<string, string> mapColRealName2ColDatabaseName = new Dictionary<string, string>();

        /// <summary>
        /// Folds the three maps of PM into this instance's own maps, map by map. How duplicate keys
        /// are resolved is left to MergeDictionaries.Merge.
        /// </summary>
        public void Merge(PathMaps PM)
        {
            MergeDictionaries.Merge(mapDatabaseName2RealName, PM.mapDatabaseName2RealName);
            MergeDictionaries.Merge(mapRealName2DatabaseName, PM.mapRealName2DatabaseName);
            MergeDictionaries.Merge(mapColRealName2ColDatabaseName, PM.mapColRealName2ColDatabaseName);
        }

        /// <summary>
        /// These properties expose the live dictionaries, not copies, so callers that add entries
        /// change this instance directly.
        /// </summary>
        public Dictionary<string, string> MapDatabaseName2RealName { get { return mapDatabaseName2RealName; } }
        public Dictionary<string, string> MapRealName2DatabaseName { get { return mapRealName2DatabaseName; } }
        public Dictionary<string, string> MapColRealName2ColDatabaseName { get { return mapColRealName2ColDatabaseName; } }

    }
}
