/*
 * Sync edge choices numbered from 1, so a default zero matches no member.
 */
namespace Zenledor.VdeMath.ObsoleteTypes
{
	public enum SyncType
	{
		EN_SYNC_TYPE_None = 1,
		EN_SYNC_TYPE_FallingEdge = 2,
		EN_SYNC_TYPE_RisingEdge = 3
	}
}
