/*
 * HTTP handler that passes every file of a POST request to FileManager.UploadFile, with the whole
 * query string as its options. It then replies with JSON: success "1" when all files went through,
 * or success "0" plus the exception message when any step throws.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Collections.Specialized;

namespace DVWEB
{
	/// <summary>
	/// Handler storing the posted files
	/// </summary>
	public class UploadFile : IHttpHandler, IRequiresSessionState, IReadOnlySessionState
	{
		public void ProcessRequest(HttpContext context) 
		{
			try
			{
				// A non-POST request uploads nothing but still gets the success reply.
				if (context.Request.HttpMethod == "POST")
				{
					NameValueCollection options = context.Request.QueryString;

					int numFiles = context.Request.Files.Count;
				
					for (int i = 0; i < numFiles; i++)
					{
						HttpPostedFile file = context.Request.Files[i];
                        FileManager.UploadFile(file, options);
                    }
				}

			    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			    string json = serializer.Serialize(new
			    {
			        success = "1",
			    });

			    context.Response.ContentType = "application/json";
			    context.Response.Write(json);
            }
            catch (Exception ex)
			{
                // The first file that throws ends the loop, so the files after it are never passed
                // on. Files already handed to FileManager stay as they are, and the reply carries
                // only that one exception's message.
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                string json = serializer.Serialize(new
                {
                    success = "0",
                    errorMessage = ex.Message
                });

                context.Response.ContentType = "application/json";
                context.Response.Write(json);
            }
		}

		public bool IsReusable 
		{
			get 
			{
				return false;
			}
		}
	}
}
