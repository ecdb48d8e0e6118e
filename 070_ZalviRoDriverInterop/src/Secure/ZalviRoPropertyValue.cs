/*
 * Pairs a value string with the property ID, company and item ID it belongs to. It is a
 * COM-visible data holder with no validation, keyed by the same kind of int PropertyID that
 * ZalviRoProperty carries.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("108EDEF9-4C1A-44B9-96D7-89FFAF9E41E0")]
    public class ZalviRoPropertyValue : IZalviRoPropertyValue
    {
        private int _PropertyID;
        public int PropertyID
        {
            get { return _PropertyID; }
            set { _PropertyID = value; }
        }

        private string _Company;
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        private string _ItemID;
        public string ItemID
        {
            get { return _ItemID; }
            set { _ItemID = value; }
        }

        private string _PropertyValue;
        public string PropertyValue
        {
            get { return _PropertyValue; }
            set { _PropertyValue = value; }
        }

        public ZalviRoPropertyValue(int propID, string company, string itemID, string propertyValue)
        {
            this.PropertyID = propID;
            this.Company = company;
            this.ItemID = itemID;
            this.PropertyValue = propertyValue;
        }

        /// <summary>
        /// Parameterless constructor for COM creation; it leaves PropertyID at 0 and all strings
        /// null.
        /// </summary>
        public ZalviRoPropertyValue()
        {

        }
    }
}
