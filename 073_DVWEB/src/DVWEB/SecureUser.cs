/*
 * Wraps a user record for display. It copies the company, id and last name and the active, CAL and
 * web builder flags, then builds a title and extra-info text from those flags. UpdateExtraInfo
 * only appends to the existing text, so the constructor's call sets it once and each later call
 * adds the same suffixes again. Only IsActive has a public setter among the flags, and changing it
 * does not rebuild the title by itself.
 */
using ZalviRo.Driver.Interop.Secure;
using System.Resources;

namespace DVWEB
{
    public class SecureUser
    {
        private bool _isCAL = false;
        private bool _isWebBuilder = false;
        private string _UserTitle = string.Empty;
        private string _UserCompany = string.Empty;
        private string _UserID = string.Empty;
        private string _UserLastName = string.Empty;
        private string _ExtraInfo = string.Empty;
        private bool _isActive = true;

        public SecureUser(IZalviRoUser zalviroUser)
        {
            this._UserCompany = zalviroUser.UserCompany;
            // The title starts equal to the user id, and only UpdateExtraInfo changes it.
            _UserTitle = _UserID = zalviroUser.UserID;
            this._UserLastName = zalviroUser.UserLastName;
            this._isActive = zalviroUser.IsActive;
            this._isCAL = zalviroUser.IsCal;
            this._isWebBuilder = zalviroUser.IsWebBuilderUser;

            this.UpdateExtraInfo();
        }

        public string UserCompany
        {
            get
            {
                return this._UserCompany;
            }
            set
            {
                _UserCompany = value;
            }
        }

        public string UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                _UserID = value;
            }
        }

        public string UserLastName
        {
            get
            {
                return _UserLastName;
            }
            set
            {
                _UserLastName = value;
            }
        }        
        
        public string UserTitle
        {
            get
            {
                return _UserTitle;
            }
            set
            {
                _UserTitle = value;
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

        /// <summary>
        /// Example: for an inactive user "u1" who is both CAL and web builder, the title becomes
        /// "u1 (" + UserInactive + ")" and ExtraInfo becomes UserCAL + " / " + UserWebBuilder.
        /// </summary>
        public void UpdateExtraInfo()
        {
            if (!this._isActive)
            {
                _UserTitle += " (" + Resources.Secure.UserInactive + ")";
            }
            if (_isCAL)
            {
                _ExtraInfo += Resources.Secure.UserCAL;
            }
            if (_isWebBuilder)
            {
                // The separator is added only when CAL text comes before it, so a web builder
                // alone gets just its own text.
                if (_isCAL)
                {
                    _ExtraInfo += " / ";
                }
                _ExtraInfo += Resources.Secure.UserWebBuilder;
            }
        }
    }
}
