/*
 * Describes what one field may be used for (selected, used in criteria, aggregated, ordered) and
 * which logical operators apply to it, through plain read/write properties.
 */
namespace ZalviRo.Data.Ddi.Common
{
    using System.Windows.Forms;

    public class CapabilityField
    {
        private bool canSelect = true;
        private bool canCriteria = true;
        private bool canAggregate = true;
        private bool canOrderBy = true;

        /// <summary>
        /// Overrides the field initialisers, which start all four switches true. After construction
        /// only CanCriteria is true, and logical holds LOGIC_AND | LOGIC_OR | LOGIC_EQ =
        /// 0xD0000000.
        /// </summary>
        public CapabilityField()
        {
            canSelect = false;
            canAggregate = false;
            canOrderBy = false;
            logical = CapabilitySource.Logical.LOGIC_AND | CapabilitySource.Logical.LOGIC_OR | CapabilitySource.Logical.LOGIC_EQ;
        }

        public bool CanSelect { get { return canSelect; } set { canSelect = value; } }
        public bool CanCriteria { get { return canCriteria; } set { canCriteria = value; } }
        public bool CanAggregate { get { return canAggregate; } set { canAggregate = value; } }
        public bool CanOrderBy { get { return canOrderBy; } set { canOrderBy = value; } }

        public CapabilitySource.Logical logical { get; set; }
    }
}
