/*
 * Holds one right's data for COM callers as seven get/set properties, each stored in its own
 * private field with no checks or conversion. Resources and ResourcesStr are set independently,
 * and nothing keeps them consistent. It is created either through the parameterless constructor
 * followed by property sets, or filled all at once through the other constructor.
 */
using System;

using System.Runtime.InteropServices;


namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("BA363151-B6D2-4B79-917C-5181A80E707B")]
    public class ZalviRoRight : IZalviRoRight
    {
        #region IZalviRoRight Members
        private int _RightID;
        public int RightID
        {
            get { return _RightID; }
            set { _RightID=value; }
        }

        private string _Company;
        public string Company
        {
            get { return _Company; }
            set { _Company=value;}
        }

        private string _RightName;
        public string RightName
        {
            get { return _RightName; }
            set { _RightName=value;}
        }

        private string _ItemID;
        public string ItemID
        {
            get { return _ItemID; }
            set { _ItemID=value;}
        }

        private string _Action;
        public string Action
        {
            get { return _Action; }
            set { _Action=value; }
        }

        private string[] _Resources;
        public string[] Resources
        {
            get { return _Resources; }
            set { _Resources=value;}
        }

        private string _ResourcesStr;
        public string ResourcesStr
        {
            get { return _ResourcesStr; }
            set { _ResourcesStr=value;}
        }

        #endregion

        /// <summary>
        /// Callers passing arguments by position must give rightName before company. The array is
        /// stored by reference, so later changes to the caller's array show through Resources.
        /// </summary>
        public ZalviRoRight(int rightID, string rightName, string company, string itemID, string rightAction, string[] rightRes, string rightResStr)
        {
            RightID = rightID;
            Company = company;
            RightName = rightName;
            ItemID = itemID;
            Action = rightAction;
            Resources = rightRes;
            ResourcesStr = rightResStr;
                
        }

        /// <summary>
        /// COM creation needs this public parameterless constructor; all fields then stay at their
        /// defaults (0 or null) until set.
        /// </summary>
        public ZalviRoRight()
        {
        }

    }
}
