/*
 * Defines two COM-visible data holders for access rights. ZalviRoRightInfos describes a right by
 * identifier, name and description, plus the resource types it covers. ZalviRoRight describes a
 * right as applied to a company, an item and an action, with its resources. Each value sits in a
 * private field behind a plain get/set property, with no validation and no derived values. Each
 * class has a full constructor and an empty one, and its fixed Guid attribute gives COM clients a
 * stable class identifier.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The resource types are kept in two independent forms, an array and a single string, and
    /// nothing here keeps one consistent with the other.
    /// </summary>
    [ComVisible(true)]
    [Guid("41426DF3-ACE8-4500-B94A-3B49D06DC23F")]
    public class ZalviRoRightInfos : IZalviRoRightInfos
    {
        #region IZalviRoRightInfos Membres

        private int _RightID;
        private string _RightName;
        private string _Description;
        /// <summary>
        /// The setter stores the caller's array reference, so later changes the caller makes to
        /// that array show through this property.
        /// </summary>
        private string[] _ResourcesType;
        private string _ResourcesTypeStr;

        public int RightID
        {
            get
            {
                return _RightID;
            }
            set
            {
                _RightID = value;
            }
        }

        public string RightName
        {
            get
            {
                return _RightName;
            }
            set
            {
                _RightName = value;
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

        public string[] ResourcesType
        {
            get
            {
                return _ResourcesType;
            }
            set
            {
                _ResourcesType = value;
            }
        }

        public string ResourcesTypeStr
        {
            get
            {
                return _ResourcesTypeStr;
            }
            set
            {
                _ResourcesTypeStr = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Each argument is assigned through its property without any check, so nulls pass straight
        /// into the fields.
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
        /// Leaves RightID at zero and every reference field null. A public parameterless
        /// constructor lets COM clients create the object and then fill the properties one by one.
        /// </summary>
        public ZalviRoRightInfos()
        {
        }
        #endregion
    }

    [Guid("BA363151-B6D2-4B79-917C-5181A80E707B")]
    [ComVisible(true)]
    public class ZalviRoRight : IZalviRoRight
    {
        #region IZalviRoRight Membres

        private int _RightID;
        private string _Company;
        private string _RightName;
        private string _ItemID;
        private string _Action;
        private string[] _Resources;
        private string _ResourcesStr;

        public int RightID
        {
            get
            {
                return _RightID;
            }
            set
            {
                _RightID = value;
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

        public string RightName
        {
            get
            {
                return _RightName;
            }
            set
            {
                _RightName = value;
            }
        }

        public string ItemID
        {
            get
            {
                return _ItemID;
            }
            set
            {
                _ItemID = value;
            }
        }

        public string Action
        {
            get
            {
                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        public string[] Resources
        {
            get
            {
                return _Resources;
            }
            set
            {
                _Resources = value;
            }
        }

        public string ResourcesStr
        {
            get
            {
                return _ResourcesStr;
            }
            set
            {
                _ResourcesStr = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The parameters put rightName before company, which is not the field order, so positional
        /// callers must follow this signature. For example, (3, "Read", "C1", ...) sets RightName
        /// to "Read" and Company to "C1".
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
        /// Gives the same default state as the empty ZalviRoRightInfos constructor: RightID is 0
        /// and every reference field is null.
        /// </summary>
        public ZalviRoRight()
        {
        }
        #endregion
    }
}
