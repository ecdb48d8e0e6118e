/*
 * Mutable event data for a failed browser navigation: the URL, the target frame, a status code and
 * a cancel flag. The constructor sets all four values, and each property has a public setter, so a
 * handler can change Cancel or any other value before the raiser reads it back.
 */
using System;

namespace ZalviRo.Core.Forms.Web
{
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {

        private string urlValue;
        private string frameValue;
        private int statusCodeValue;
        private bool cancelValue;

        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
            : base()
        {

            urlValue = url;
            frameValue = frame;
            statusCodeValue = statusCode;
            cancelValue = cancel;
        }

        public string Url
        {
            get
            {
                return urlValue;
            }
            set
            {
                urlValue = value;
            }
        }

        public string Frame
        {
            get
            {
                return frameValue;
            }
            set
            {
                frameValue = value;
            }
        }

        public int StatusCode
        {
            get
            {
                return statusCodeValue;
            }
            set
            {
                statusCodeValue = value;
            }
        }

        /// <summary>
        /// The constructor supplies the initial value. Any handler may overwrite it, and the last
        /// value written is the one that remains.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return cancelValue;
            }
            set
            {
                cancelValue = value;
            }
        }

    }
}
