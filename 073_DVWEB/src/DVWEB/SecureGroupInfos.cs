/*
 * Field-only holder for a group's settings, users, DDI paths, menus, properties and rights. The
 * constructor sets nothing, so every list is null until assigned.
 */
using System.Collections.Generic;

namespace DVWEB
{
    public class SecureGroupInfos
    {
        public string GroupCompany;
        public string GroupName;
        public bool GroupActive;
        public bool GroupAdmin;
        public string GroupDescription; 
        public List<string> GroupUsers;
        public List<SecureDDIPaths> GroupDDIs;
        public List<string> GroupMenus;
        public List<SecureProperty> GroupProperties;
        public List<SecureRight> GroupRights;

        public SecureGroupInfos()
        {

        }
    }
}
