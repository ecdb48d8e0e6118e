/*
 * Wraps a group record for display. It keeps the group's company and id, and derives a title and
 * extra text from the active and super-admin flags when it is built. The derived text is built
 * only once, in the constructor; the setters store values without rebuilding the title or extra
 * info.
 */
using ZalviRo.Driver.Interop.Secure;
using System.Resources;

namespace DVWEB
{
    public class SecureGroup
    {
        private bool _isSuperAdmin = false;
        private string _GroupTitle = string.Empty;
        private string _GroupCompany = string.Empty;
        private string _GroupID = string.Empty;
        private string _ExtraInfo = string.Empty;
        private bool _isActive = true;

        public SecureGroup(IZalviRoGroup zalviroGroup)
        {
            _GroupCompany = zalviroGroup.GroupCompany;
            // The title starts as the group id and is changed only by the inactive suffix below.
            _GroupID = _GroupTitle = zalviroGroup.GroupID;
            this._isActive = zalviroGroup.IsActive;
            this._isSuperAdmin = zalviroGroup.IsSuperAdmin;
            if (!this._isActive)
            {
                // Example: an inactive group "Sales" gets the title "Sales (" + the GroupInactive
                // resource + ")", while GroupID stays "Sales".
                this._GroupTitle += " (" + Resources.Secure.GroupInactive + ")";
            }
            if (this._isSuperAdmin)
            {
                // _ExtraInfo starts empty, so for a super-admin group it holds just the GroupAdmin
                // resource text; for other groups it stays empty.
                _ExtraInfo += Resources.Secure.GroupAdmin;
            }
        }

        public string GroupCompany
        {
            get
            {
                return this._GroupCompany;
            }
            set
            {
                this._GroupCompany = value;
            }
        }

        public string GroupID 
        {
            get
            {
                return _GroupID;
            }
            set
            {
                _GroupID = value;
            }
        }
        public string GroupTitle
        {
            get
            {
                return _GroupTitle;
            }
            set
            {
                _GroupTitle = value;
            }
        }
        public string ExtraInfo
        {
            get
            {
                return this._ExtraInfo;
            }
            set
            {
                this._ExtraInfo = value;
            }
        }
        public bool IsActive
        {
            get
            {
                return this._isActive;
            }
            set
            {
                this._isActive = value;
            }
        }
    }
}
