namespace ZalviRo.Sap.Client.Languages {
    /// <summary>
    /// implement specialized interface for an language&amp;description
    /// </summary>
    class OneLanguageOneDescription : IOneLanguageOneDescription
    {
        /// <summary>
        /// init
        /// </summary>
        /// <param name="id"></param>
        /// <param name="txt"></param>
        public OneLanguageOneDescription(string id, string txt)
        {
            // Values are stored as given, with no trimming or null check; some descriptions in the
            // language table end with a space and keep it.
            this.id = id;
            this.txt = txt;
        }

        #region implement IOneLanguageOneDescription
        public string ID { get { return id; } }
        public string TXT  { get { return txt; } }
        #endregion

        #region private field
        /// <summary>
        /// Set only in the constructor, so an instance never changes after creation.
        /// </summary>
        private string id;
        private string txt;
        #endregion
    }
}
