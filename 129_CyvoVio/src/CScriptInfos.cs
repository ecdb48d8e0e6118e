/*
 * Holds the settings for one script run: an output mode, iteration bounds, and mail and SMTP
 * details. The mode is stored as a boxed integer that the SetStatus and IsStatus methods write and
 * test with Visual Basic late-bound comparison operators. Switching to a different mode clears
 * m_bSendMail, so the mail flag has to be set after the mode is chosen. For the SMTP server name
 * and user ID, a value of exactly one tab character marks the setting as automatic.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace CyvoVio
{
    public class CScriptInfos
    {

        /// <summary>
        /// These are the values stored in m_fCurrentStatus; the constructor starts it at
        /// STATUS_NONE, and none of these methods set it back to that value.
        /// </summary>
        const int STATUS_NONE = 0;
        const int STATUS_PRINT = 1;
        const int STATUS_EXPORTHTML = 2;
        const int STATUS_EXPORTOUTPUT = 3;

        protected object m_fCurrentStatus;		// [0 = NONE, 1 = PRINT, 2 = EXPORT, 3 = OUTPUT]
        public int m_fIterateOnType;
        public string m_strIterateOn;
        public string m_strIterateTo;

        /// <summary>
        /// The constructor sets the server name and user ID to the tab marker, while the password,
        /// mail addresses, subject and text start as null.
        /// </summary>
        public string m_smptpServerName;
        public string m_smptpUserID;
        public string m_smptpPassword;
        public bool m_bSendMail;
        public string m_strMailFrom;
        public string m_strMailTo;
        public string m_strMailSubject;
        public string m_strMailText;

        public CScriptInfos()
        {
            m_fCurrentStatus = STATUS_NONE;
            m_fIterateOnType = 0;
            m_smptpServerName = "\t";
            m_smptpUserID = "\t";
            m_bSendMail = false;
        }

        // Status
        public void SetStatusPrint()
        {
            // Only a change from another mode clears m_bSendMail. Calling this twice keeps a flag
            // set between the calls, but calling it after SetStatusExportHtml resets the flag to
            // false.
            if (Operators.ConditionalCompareObjectNotEqual(m_fCurrentStatus, STATUS_PRINT, false))
            {
                m_bSendMail = false;
            }
            m_fCurrentStatus = STATUS_PRINT;
        }

        /// <summary>
        /// Returns a boxed bool typed as object, so callers must convert it before using it as a
        /// condition; the other IsStatus methods work the same way.
        /// </summary>
        public object IsStatusPrint()
        {
            object IsStatusPrint;
            if (Operators.ConditionalCompareObjectEqual(m_fCurrentStatus, STATUS_PRINT, false))
            {
                IsStatusPrint = true;
            }
            else
            {
                IsStatusPrint = false;
            }
            return IsStatusPrint;
        }

        public void SetStatusExportHtml()
        {
            if (Operators.ConditionalCompareObjectNotEqual(m_fCurrentStatus, STATUS_EXPORTHTML, false))
            {
                m_bSendMail = false;
            }
            m_fCurrentStatus = STATUS_EXPORTHTML;
        }

        public object IsStatusExportHtml()
        {
            object IsStatusExportHtml;
            if (Operators.ConditionalCompareObjectEqual(m_fCurrentStatus, STATUS_EXPORTHTML, false))
            {
                IsStatusExportHtml = true;
            }
            else
            {
                IsStatusExportHtml = false;
            }
            return IsStatusExportHtml;
        }

        public void SetStatusExportOutput()
        {
            if (Operators.ConditionalCompareObjectNotEqual(m_fCurrentStatus, STATUS_EXPORTOUTPUT, false))
            {
                m_bSendMail = false;
            }
            m_fCurrentStatus = STATUS_EXPORTOUTPUT;
        }

        public object IsStatusExportOutput()
        {
            object IsStatusExportOutput;
            if (Operators.ConditionalCompareObjectEqual(m_fCurrentStatus, STATUS_EXPORTOUTPUT, false))
            {
                IsStatusExportOutput = true;
            }
            else
            {
                IsStatusExportOutput = false;
            }
            return IsStatusExportOutput;
        }

        // Iterate
        public void ResetIterate()
        {
            // Clears only the iteration fields, to 0 and empty strings; the mode and mail settings
            // keep their values.
            m_fIterateOnType = 0;
            m_strIterateOn = "";
            m_strIterateTo = "";
        }

        // Automatic settings
        public bool IsAutomaticSMTPServerName()
        {
            bool IsAutomaticSMTPServerName;
            // The comparison is binary (false), so only a string that is exactly one tab counts as
            // automatic; null, empty or a tab with extra spaces does not.
            if (Operators.CompareString(m_smptpServerName, "\t", false) == 0)
            {
                IsAutomaticSMTPServerName = true;
            }
            else
            {
                IsAutomaticSMTPServerName = false;
            }
            return IsAutomaticSMTPServerName;
        }

        public void SetAutomaticSMTPServerName()
        {
            // Restores the tab marker that IsAutomaticSMTPServerName tests for.
            m_smptpServerName = "\t";
        }

        public bool IsAutomaticSMTPUserID()
        {
            bool IsAutomaticSMTPUserID;
            if (Operators.CompareString(m_smptpUserID, "\t", false) == 0)
            {
                IsAutomaticSMTPUserID = true;
            }
            else
            {
                IsAutomaticSMTPUserID = false;
            }
            return IsAutomaticSMTPUserID;
        }

        public void SetAutomaticSMTPUserID()
        {
            m_smptpUserID = "\t";
        }
    }
}
