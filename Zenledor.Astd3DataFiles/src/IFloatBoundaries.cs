/*
 * Read-write single-precision minimum and maximum pair for a trend, published to COM as an
 * IUnknown-based interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[Guid("72789973-3EE7-4b63-836F-7166F282A435")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFloatBoundaries
	{
		Single MinFloat { get; set; }
		Single MaxFloat { get; set; }
	}
}
