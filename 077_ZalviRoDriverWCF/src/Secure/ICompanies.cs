/*
 * Declares a WCF service contract for listing companies and for adding, removing, renaming and
 * activating them, each keyed by the company name string; RemoveCompany is the only one that
 * returns a bool.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface ICompanies
    {
        [OperationContract]
        ZalviRoCompany_wcf[] GetCompanies();

        [OperationContract]
        void AddNewCompany(string companyName, bool bActive);

        [OperationContract]
        bool RemoveCompany(string companyName);

        [OperationContract]
        void RenameCompany(string oldCompanyName, string newCompanyName);

        [OperationContract]
        void SetCompanyIsActive(string company, bool bActive);
    }
}
