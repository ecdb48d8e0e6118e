/*
 * Holds one home page entry as a COM-visible serializable object with eight values: company, user
 * ID, title, URL, position, target, a display flag and a thumbnail. Each is a plain get/set
 * property with no checks, so nulls and any position, negative included, are kept as given. The
 * parameterless constructor leaves the strings null, Position at 0 and Display false for callers
 * to fill in. The other constructor sets all eight at once.
 */
using System;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// This GUID is the class identifier COM clients use, so a new value makes it a different class
    /// to them.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("CFA773D3-EF89-49B8-9A7A-13924EA76856")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    /// <summary>
    /// Implements IZalviRoHomePage
    /// </summary>
	[Serializable]
    public class ZalviroHomePage : IZalviRoHomePage
    {
        #region IZalviRoHomePage Members

        private string _Company;

        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
        private string _UserID;

        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        private string _URL;

        public string URL
        {
            get { return _URL; }
            set { _URL = value; }
        }
        private int _Position;

        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
        private string _Target;

        public string Target
        {
            get { return _Target; }
            set { _Target = value; }
        }
        private bool _Display;

        public bool Display
        {
            get { return _Display; }
            set { _Display = value; }
        }
        private string _Thumbnail;

        public string Thumbnail
        {
            get { return _Thumbnail; }
            set { _Thumbnail = value; }
        }
       /// <summary>
       /// Constructor with parameters
       /// </summary>
       /// <param name="company"></param>
       /// <param name="userID"></param>
       /// <param name="title"></param>
       /// <param name="url"></param>
       /// <param name="position"></param>
       /// <param name="target"></param>
       /// <param name="display"></param>
       /// <param name="thumbnail"></param>
        public ZalviroHomePage(string company, string userID, string title, string url, int position, string target, bool display, string thumbnail)
        {
            // Assigns through the properties in parameter order, so any check later added to a
            // setter also applies here.
            Company = company;
            UserID = userID;
            Title = title;
            URL = url;
            Position = position;
            Target = target;
            Display = display;
            Thumbnail = thumbnail;
        }

       /// <summary>
       /// Constructor with default values
       /// </summary>
       public ZalviroHomePage()
        {
        }

        #endregion
    }
}
