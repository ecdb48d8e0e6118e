/*
 * Copies the five string fields of an RFCFUNC into settable properties so it can be used as an
 * IRfcFunc; later changes to the source aren't seen.
 */
namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
	internal class RfcFunc : IRfcFunc
	{
		public RfcFunc(RFCFUNC f)
		{
			this.FUNCNAME = f.FUNCNAME;
			this.GROUPNAME = f.GROUPNAME;
			this.APPL = f.APPL;
			this.HOST = f.HOST;
			this.STEXT = f.STEXT;
		}

		#region IRfcFunc Membres

		public string FUNCNAME
		{
			get;
			set;
		}

		public string GROUPNAME
		{
			get;
			set;
		}

		public string APPL
		{
			get;
			set;
		}

		public string HOST
		{
			get;
			set;
		}

		public string STEXT
		{
			get;
			set;
		}

		#endregion
	}
}
