using System;
using System.Web;

namespace ZalviRo.Web
{
  public class HttpResponseWithImmediateFeedbackOnClientSide
  {
    private HttpResponse _httpResponse;
    private bool _firstApplyFixForMayBeBuggyBrowsersToHaveImmediateFeedBack = true;
    public void Write(string s, bool autoFlush = false)
    {
      // Padding is applied only on the first write through this instance.
      if (_firstApplyFixForMayBeBuggyBrowsersToHaveImmediateFeedBack)
      {
        _firstApplyFixForMayBeBuggyBrowsersToHaveImmediateFeedBack = false;
        //If last line (Ie: \r\n) is less than 1024 bytes, Chrome and FF might still buffer content . So lets add 1024 blank space so we are sure that the whole 1024 will be processed.
        // We use custom '\n' instead of environment.NewLine because as Javascript client side wants to check lastresponseline end with '\n', it would be an issue if we have set environment.NewLine to \r\n.
        var i = s.LastIndexOf("\r\n");
        // Falls back to a bare newline only when no "\r\n" exists; text without any newline is
        // written unchanged.
        if (i < 0)
        {
          i = s.LastIndexOf("\n");
        }
        if (i >= 0)
        {
          // The last newline is replaced by 1024 spaces plus "\n", so the client sees a line of
          // at least 1024 bytes ending in "\n"; any text after it is kept.
          s = s.Substring(0, i) + new String(' ', 1024) + "\n" + s.Substring(s.IndexOf('\n', i) + 1);
        }
      }
      _httpResponse.Write(s);
      if (autoFlush)
      {
        _httpResponse.Flush();
      }
    }
    public static HttpResponseWithImmediateFeedbackOnClientSide FromHttpResponse(HttpResponse response)
    {
      var r = new HttpResponseWithImmediateFeedbackOnClientSide();
      r._httpResponse = response;
      return r;
    }
  }
}
