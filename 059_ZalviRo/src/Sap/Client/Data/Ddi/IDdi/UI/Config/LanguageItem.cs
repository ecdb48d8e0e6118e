namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config {
	using ZalviRo.Sap.Client.Languages;

	/// <summary>
	/// this class is used in the languages combo of the editconfiguration view
	/// </summary>
	internal class LanguageItem {
		private IOneLanguageOneDescription oneLanguage;

		/// <summary>
		/// Exposes the wrapped language; the combo displays its TXT through ToString.
		/// </summary>
		public IOneLanguageOneDescription OneLanguage {
			get {
				return oneLanguage;
			}
		}

		public LanguageItem(IOneLanguageOneDescription oneLanguage) {
			this.oneLanguage = oneLanguage;
		}

		public override string ToString() {
			return oneLanguage.TXT;
		}
	}
}
