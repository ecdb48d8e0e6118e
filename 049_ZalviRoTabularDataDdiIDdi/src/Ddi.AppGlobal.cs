/*
 * Event argument classes, each carrying one new value to change-event handlers: a user ID string,
 * a SecureString password, or an externally identified user string.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Security;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    public class SecureUserIDChangedEventArgs : EventArgs 
    {
        public String SecureUserID { get; set; }
    }


    public class SecurePasswordChangedEventArgs : EventArgs
    {
        public SecureString SecurePassword { get; set; }   
    }


    public class ExternallyAuthenticatedUserStringChangedEventArgs : EventArgs
    {
        public String ExternallyIdentifiedUserString { get; set; }
    }

}
