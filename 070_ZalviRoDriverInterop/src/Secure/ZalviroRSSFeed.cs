/*
 * Holds one RSS feed entry as a COM-visible record: identifier, publication time, link, title,
 * description, image address, category, company and a group string. It also carries two per-user
 * flags, Browsed and Hidden. Every value sits in a private field behind a plain property with no
 * checks. The full constructor fills the content fields and clears both flags, while the empty
 * constructor leaves everything at defaults so COM clients can create the object and assign the
 * properties afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("E7F82711-2359-4290-ABB4-7EC893D26C22")]
    public class ZalviroRSSFeed : ICnDRSSFeed
    {
        #region ICnDRSSFeed Membres

        private int _RSSID;
        private DateTime _PubDate;
        private string _Link;
        private string _Title;
        private string _Description;
        private string _ImageURL;
        private string _Category;
        private string _Company;
        /// <summary>
        /// Groups is a single string rather than a list; nothing here splits or checks it, so its
        /// format is whatever the supplier passes in.
        /// </summary>
        private string _Groups;
        /// <summary>
        /// The full constructor takes no value for these two flags. Callers that know a user's
        /// state, such as GetUserRSSFeeds, set them after construction.
        /// </summary>
        private bool _Browsed;
        private bool _Hidden;

        public int RSSID
        {
            get
            {
                return _RSSID;
            }
            set
            {
                _RSSID = value;
            }
        }

        public DateTime PubDate
        {
            get
            {
                return _PubDate;
            }
            set
            {
                _PubDate = value;
            }
        }

        public string Link
        {
            get
            {
                return _Link;
            }
            set
            {
                _Link = value;
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        public string ImageURL
        {
            get
            {
                return _ImageURL;
            }
            set
            {
                _ImageURL = value;
            }
        }

        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                _Category = value;
            }
        }

        public string Company
        {
            get
            {
                return _Company;
            }
            set
            {
                _Company = value;
            }
        }

        public string Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                _Groups = value;
            }
        }

        public bool Browsed
        {
            get
            {
                return _Browsed;
            }
            set
            {
                _Browsed = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return _Hidden;
            }
            set
            {
                _Hidden = value;
            }
        }

        #endregion

        #region Constructors
        public ZalviroRSSFeed(int rssID, DateTime pubDate, string link, string title, string description, string imageURL, string category, string company, string groups)
        {
            RSSID = rssID;
            PubDate = pubDate;
            Link = link;
            Title = title;
            Description = description;
            ImageURL = imageURL;
            Category = category;
            Company = company;
            Groups = groups;
            // Both flags start false here, the same as their field defaults, so a newly built feed
            // counts as neither browsed nor hidden until a caller sets them.
            Browsed = false;
            Hidden = false;
        }

        /// <summary>
        /// Leaves RSSID at zero, PubDate at default(DateTime), both flags false and every string
        /// null.
        /// </summary>
        public ZalviroRSSFeed()
        {
        }
        #endregion
    }
}
