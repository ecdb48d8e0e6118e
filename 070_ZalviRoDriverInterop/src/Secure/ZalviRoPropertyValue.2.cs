namespace ZalviRo.Driver.Interop.Secure
    {
        using System;
        using System.Runtime.InteropServices;

        /// <summary>
        /// The COM identity must stay fixed, because client applications bind to this GUID.
        /// </summary>
        [Guid("108EDEF9-4C1A-44B9-96D7-89FFAF9E41E0")]
        [ComVisible(true)]
        public class ZalviRoPropertyValue : IZalviRoPropertyValue
        {
            private int _PropertyID;
            private string _Company;
            private string _ItemID;
            private string _PropertyValue;

            /// <summary>
            /// Creates a new IZalviRoPropertyValue interface
            /// </summary>
            public ZalviRoPropertyValue(int propID, string company, string itemID, string propertyValue)
            {
                // The values go through the public setters. No argument is checked, so nulls are
                // stored as given.
                PropertyID = propID;
                Company = company;
                ItemID = itemID;
                PropertyValue = propertyValue;
            }

            /// <summary>
            /// Creates an empty IZalviRoPropertyValue interface
            /// </summary>
            public ZalviRoPropertyValue()
            {
            }

            /// <summary>
            /// PropertyID exposed by IZalviRoPropertyValue interface.
            /// </summary>
            public int PropertyID
            {
                get
                { return _PropertyID; }
                set
                { _PropertyID = value; }
            }
            /// <summary>
            /// Company exposed by IZalviRoPropertyValue interface.
            /// </summary>
            public string Company
            {
                get
                { return _Company; }
                set
                { _Company = value; }
            }
            /// <summary>
            /// ItemID exposed by IZalviRoPropertyValue interface.
            /// </summary>
            public string ItemID
            {
                get
                { return _ItemID; }
                set
                { _ItemID = value; }
            }
            /// <summary>
            /// PropertyValue exposed by IZalviRoPropertyValue interface.
            /// </summary>
            public string PropertyValue
            {
                get
                { return _PropertyValue; }
                set
                { _PropertyValue = value; }
            }
        }
    }
