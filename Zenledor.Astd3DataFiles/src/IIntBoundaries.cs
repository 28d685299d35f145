/*
 * Read-write 16-bit unsigned minimum and maximum pair, the integer counterpart of the float
 * boundaries, implemented by the IntBoundaries class.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.Astd3DataFiles
{
	[Guid("A497FD4B-6B24-43ce-A3AC-AB4207E8296C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IIntBoundaries
	{
		System.UInt16 MinInt { get; set;}
		System.UInt16 MaxInt { get; set;}
	}
}
