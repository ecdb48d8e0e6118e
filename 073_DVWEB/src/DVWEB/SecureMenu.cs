/*
 * Gives menu data plain read-write properties, apart from the interop menu object. The values are
 * copied once in the constructor, so the setters change only this copy and later changes to the
 * source are not seen.
 */
using ZalviRo.Driver.Interop.Secure;

namespace DVWEB
{
    /// <summary>
    /// Menu id, alias and path copied from an IZalviRoMenu. The empty constructor leaves the id 0 and
    /// both strings null.
    /// </summary>
    public class SecureMenu
    {
        private int _MenuID;
        private string _MenuAlias;
        private string _MenuPath;

        public SecureMenu()
        {

        }

        public SecureMenu(IZalviRoMenu zalviroMenu)
        {
            // The three members are read straight from the source, so a null source throws here.
            this._MenuID = zalviroMenu.MenuID;
            this._MenuAlias = zalviroMenu.MenuAlias;
            this._MenuPath = zalviroMenu.MenuPath;
        }

        public int MenuID
        {
            get
            {
                return _MenuID;
            }
            set
            {
                _MenuID = value;
            }
        }

        public string MenuAlias
        {
            get
            {
                return _MenuAlias;
            }
            set
            {
                _MenuAlias = value;
            }
        }

        public string MenuPath
        {
            get
            {
                return _MenuPath;
            }
            set
            {
                _MenuPath = value;
            }
        }
    }
}
