/*
 * Describes one named parameter of a model within a company, with a virtual link to Companies and
 * collections of its ModParamUserValue and ModParamValue rows.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace ZalviRo.Driver.WCF
{
    public partial class ModParam
    {
        /// <summary>
        /// Both collections start as empty HashSets, so a new instance can take child rows without
        /// null checks.
        /// </summary>
        public ModParam()
        {
            this.ModParamUserValue = new HashSet<ModParamUserValue>();
            this.ModParamValue = new HashSet<ModParamValue>();
        }
    
        public int N_ { get; set; }
        public int CompanyID { get; set; }
        public string Model { get; set; }
        public string ParamName { get; set; }
        public string Description { get; set; }
    
        public virtual Companies Companies { get; set; }
        public virtual ICollection<ModParamUserValue> ModParamUserValue { get; set; }
        public virtual ICollection<ModParamValue> ModParamValue { get; set; }
    }
}
