/*
 * Exposes two request values through IContextProps by integer key: the browser name and the HTTP
 * method. The authenticators can read them without depending on HttpContext.
 */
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
			// Any key outside the two handled enum values returns null rather than throwing.
			switch( key )
			{
				case (int)ContextPropsKeysEnum.Browser:
					return context.Request.Browser.Browser;
				case (int)ContextPropsKeysEnum.HttpMethod:
					return context.Request.HttpMethod;
				default:
					return null;
			}
		}
	}
}
