/*
 * Describes one right for COM callers: an id, name, description and resource types, each held in
 * its own field and returned unchanged. ResourcesType and ResourcesTypeStr are set separately, and
 * nothing keeps the two consistent.
 */
using System;


using System.Runtime.InteropServices;


namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("41426DF3-ACE8-4500-B94A-3B49D06DC23F")]
    public class ZalviRoRightInfos : IZalviRoRightInfos
    {
        #region IZalviRoRightInfos Members

        private int _RightID;
        public int RightID
        {
            get { return _RightID; }
            set { _RightID = value; }
        }

        private string _RightName;
        public string RightName
        {
            get { return _RightName; }
            set { _RightName = value; }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description=value; }
        }

        private string[] _ResourcesType;
        public string[] ResourcesType
        {
            get { return _ResourcesType; }
            set { _ResourcesType=value; }
        }

        private string _ResourcesTypeStr;
        
        public string ResourcesTypeStr
        {
            get { return _ResourcesTypeStr; }
            set { _ResourcesTypeStr=value; }
        }

        #endregion

        /// <summary>
        /// Assigns each argument to its matching property with no validation; resType is stored by
        /// reference, not copied.
        /// </summary>
        public ZalviRoRightInfos(int rightID, string rightName, string rightDesc, string[] resType, string resTypeStr)
        {
            RightID = rightID;
            RightName = rightName;
            Description = rightDesc;
            ResourcesType = resType;
            ResourcesTypeStr = resTypeStr;
        }

        /// <summary>
        /// Required for COM creation; every field stays 0 or null until a property is set.
        /// </summary>
        public ZalviRoRightInfos()
        {
        }


    }
}
