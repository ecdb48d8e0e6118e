/*
 * Choices for how a string column is treated: Default, Date or Time.
 */
namespace ZalviRo.Data.DataColumnExtendedProperties
{
    public enum TreatStringAsEnum
    {
			Default
		,
			Date
		,
			Time
	}
}
