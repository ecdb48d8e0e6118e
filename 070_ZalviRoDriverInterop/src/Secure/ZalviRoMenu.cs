/*
 * Holds the five fields of one menu entry (company, numeric id, alias, path and numeric type) as a
 * COM-visible object. Each property reads or writes its backing field, and the five-argument
 * constructor fills all of them.
 */
using System;
using ZalviRo.Driver.WCF.Secure;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("B55D07B5-E0E7-400E-AE77-7ABE6CBC68BC")]
    public class ZalviRoMenu : IZalviRoMenu
    {
        private string _MenuCompany;
        public string MenuCompany
        {
            get { return _MenuCompany; }
            set { _MenuCompany = value; }
        }

        private int _MenuID;
        public int MenuID
        {
            get { return _MenuID; }
            set { _MenuID = value; }
        }

        private string _MenuAlias;
        public string MenuAlias
        {
            get { return _MenuAlias; }
            set { _MenuAlias = value; }
        }

        private string _MenuPath;
        public string MenuPath
        {
            get { return _MenuPath; }
            set { _MenuPath = value; }
        }

        private int _MenuType;
        public int MenuType
        {
            get { return _MenuType; }
            set { _MenuType = value; }
        }

        public ZalviRoMenu(string company, int menuID, string menuAlias, string menuPath, int menuType)
        {
            MenuCompany = company;
            MenuID = menuID;
            MenuAlias = menuAlias;
            MenuPath = menuPath;
            MenuType = menuType;
        }

        /// <summary>
        /// COM clients can only create a class through a public parameterless constructor, so this
        /// one is required. An object made this way has null strings and zero numbers until its
        /// properties are set.
        /// </summary>
        public ZalviRoMenu()
        {

        }
    }
}
