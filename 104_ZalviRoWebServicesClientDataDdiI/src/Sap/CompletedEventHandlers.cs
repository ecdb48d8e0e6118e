namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	/// <summary>
	/// Handlers of the asynchronous calls of the SAP SOAP proxy (SepsoBaseServices).
	/// </summary>
	public delegate void RFC_FUNCTION_SEARCHCompletedEventHandler(object sender, RFC_FUNCTION_SEARCHCompletedEventArgs e);

	public delegate void RFC_GET_FUNCTION_INTERFACECompletedEventHandler(object sender, RFC_GET_FUNCTION_INTERFACECompletedEventArgs e);

	public delegate void RFC_GROUP_SEARCHCompletedEventHandler(object sender, RFC_GROUP_SEARCHCompletedEventArgs e);

	public delegate void RPY_TABLE_READCompletedEventHandler(object sender, RPY_TABLE_READCompletedEventArgs e);
}
