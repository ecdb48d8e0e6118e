/*
 * Declares a WCF service contract that lists, reads, adds, updates and removes DDI entries and
 * their paths within a company. Every operation takes the company first, and all but the two alias
 * lists and the two full lists also take a DDI alias.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    //Gestion des DDI

    [ServiceContract]
    public interface IDDIs
    {
        [OperationContract]
        string[] GetAllDDIAliases(string company, bool bIncludeInternalDDIs);

        [OperationContract]
        string[] GetSecuredDDIAliases(string company, bool bIncludeInternalDDIs);

        [OperationContract]
        CnDDDI_wcf[] GetAllDDIs(string company);

        [OperationContract]
        CnDDDIInfos_wcf[] GetSecuredDDIs(string company);

        /// <summary>
        /// The fourteen arguments go by position, and eight of them are bool, several side by side,
        /// so swapping two still compiles but changes which flag gets which value.
        /// </summary>
        [OperationContract]
        void AddNewDDI(string company, string ddiAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess);

        [OperationContract]
        void UpdateDDI(string company, string ddiAlias, CnDDDI_wcf zalviroDDI_wcf);

        [OperationContract]
        bool RemoveDDI(string company, string AliasDDI);

        [OperationContract]
        CnDDDI_wcf GetDDI(string company, string AliasDDI);

        [OperationContract]
        bool DDIExists(string company, string AliasDDI);

        [OperationContract]
        CnDDDIPath_wcf[] GetDDIPaths(string company, string AliasDDI);        
    }         
}
