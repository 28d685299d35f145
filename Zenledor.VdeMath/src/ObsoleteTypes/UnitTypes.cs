/*
 * Unit codes with explicit, non-contiguous values, so integer casts must use these exact numbers;
 * zero names no member.
 */
namespace Zenledor.VdeMath.ObsoleteTypes
{
	public enum UnitTypes
	{
		EN_UNIT_TYPE_m_s2 = 101,
		EN_UNIT_TYPE_mm_s = 102,
		EN_UNIT_TYPE_mkm = 103,
		EN_UNIT_TYPE_mv = 104,
		EN_UNIT_TYPE_g = 111,
		EN_UNIT_TYPE_in_s = 112,
		EN_UNIT_TYPE_mils = 113,
		EN_UNIT_TYPE_in_s2 = 121,
		EN_UNIT_TYPE_in = 123,
		EN_UNIT_TYPE_Hz = 201,
		EN_UNIT_TYPE_rpm = 202,
		EN_UNIT_TYPE_cpm = 203
	}
}
