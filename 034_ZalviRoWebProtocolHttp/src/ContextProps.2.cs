using System.Web;

namespace ZalviRo.Web.Protocol.Http
{
	internal class ContextProps : IContextProps
	{
		private HttpContext context;

		public ContextProps( HttpContext context )
		{
			this.context = context;
		}

		public object GetProp( int key )
		{
			switch( key )
			{
				case 1:
					return context.Request.Browser.Browser;
				case 2:
					return context.Request.HttpMethod;
				default:
					return null;
			}
		}
	}
}
