/*
 * Builds a fixed table of two-letter language IDs with English names, once per application domain,
 * and exposes it as an ordered list and as an ID-to-name map. The static constructor fills the
 * list, derives the map from it, and then wraps both in read-only collections. List and Map return
 * only those wrappers, never the mutable backing collections.
 */
using ZalviRo.dordelix.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Sap.Client.Languages {
    /// <summary>
    /// strange list of all languages supported by SAP and associated description
    /// </summary>
    public static class Languages {
        /// <summary>
        /// list of all items
        /// </summary>
        public static IListRO<IOneLanguageOneDescription> List { get { return listRO; } }
        /// <summary>
        /// map id and description
        /// </summary>
        public static IDictionaryRO<string, string> Map { get { return mapRO; } }

        /// <summary>
        /// Mutable backing collections, written only inside the static constructor.
        /// </summary>
        private static List<IOneLanguageOneDescription> list;
        private static Dictionary<string, string> map;// are "const" collections (without set method)

        /// <summary>
        /// Read-only views built over the backing collections after they are filled; the properties
        /// return these.
        /// </summary>
        private static IListRO<IOneLanguageOneDescription> listRO;
        private static IDictionaryRO<string, string> mapRO;

        /// <summary>
        /// The runtime runs this once, before the first access to List or Map, so both are filled
        /// before any caller reads them.
        /// </summary>
        static Languages() {
            list = new List<IOneLanguageOneDescription>();
            map = new Dictionary<string, string>();

            // Entries keep this order in List. IDs are stored in upper case and the map uses the
            // default string comparer, so looking up "en" will not find "EN". Texts are stored as
            // written, including the trailing space in some names, since nothing trims them.
            list.AddRange(new IOneLanguageOneDescription[]{
                new OneLanguageOneDescription("EN", "English"),
                new OneLanguageOneDescription("DE", "German"),
                new OneLanguageOneDescription("FR", "French"),
                new OneLanguageOneDescription("ES", "Spanish"),
                new OneLanguageOneDescription("SV", "Swedish "),
                new OneLanguageOneDescription("RU", "Russian"),
                new OneLanguageOneDescription("ZH", "Chinese"),
                new OneLanguageOneDescription("AR", "Arabic"),
                new OneLanguageOneDescription("HE", "Hebrew"),
                new OneLanguageOneDescription("SR", "Serbian"),
                new OneLanguageOneDescription("TH", "Thai"),
                new OneLanguageOneDescription("KO", "Korean"),
                new OneLanguageOneDescription("RO", "Romanian"),
                new OneLanguageOneDescription("SL", "Slovenian"),
                new OneLanguageOneDescription("HR", "Croatian"),
                new OneLanguageOneDescription("MS", "Malaysian"),
                new OneLanguageOneDescription("UK", "Ukrainian"),
                new OneLanguageOneDescription("ET", "Estonian"),
                new OneLanguageOneDescription("CS", "Czech"),
                new OneLanguageOneDescription("EL", "Greek"),
                new OneLanguageOneDescription("HU", "Hungarian"),
                new OneLanguageOneDescription("IT", "Italian"),
                new OneLanguageOneDescription("JA", "Japanese"),
                new OneLanguageOneDescription("DA", "Danish"),
                new OneLanguageOneDescription("PL", "Polish"),
                new OneLanguageOneDescription("ZF", "Chinese trad."),
                new OneLanguageOneDescription("NL", "Dutch"),
                new OneLanguageOneDescription("NO", "Norwegian"),
                new OneLanguageOneDescription("PT", "Portuguese"),
                new OneLanguageOneDescription("SK", "Slovakian"),
                new OneLanguageOneDescription("TR", "Turkish"),
                new OneLanguageOneDescription("FI", "Finnish"),
                new OneLanguageOneDescription("BG", "Bulgarian"),
                new OneLanguageOneDescription("LT", "Lithuanian"),
                new OneLanguageOneDescription("LV", "Latvian "),
                new OneLanguageOneDescription("AF", "Afrikaans"),
                new OneLanguageOneDescription("IS", "Icelandic "),
                new OneLanguageOneDescription("CA", "Catalan"),
                new OneLanguageOneDescription("SH", "Serbian (Latin)"),
                new OneLanguageOneDescription("ID", "Indonesian")
            }.ToList()
            );

            // Map is derived from the list, so an entry added above appears in both. The indexer
            // assignment means a repeated ID keeps the later text instead of throwing; e.g. a
            // second EN entry would replace English.
            foreach (IOneLanguageOneDescription oneDescription in list) {
                map[oneDescription.ID] = oneDescription.TXT;
            }

            // Wrapping happens last, after both collections are complete.
            listRO = new IListROImpl<IOneLanguageOneDescription>(list);
            mapRO = new IDictionaryROImpl<string, string>(map);
        }
    }
}
