/*
 * Extends the trend descriptor contract with a read-only band properties object, published to COM
 * as an IUnknown-based interface under a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[Guid("F7866BD3-19BC-4061-A1A3-EE9E9CB1C7AE")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBandDescriptor3 : ITrendDescriptor3
	{
		/// <summary>
		/// Properties of band
		/// </summary>
		BandProperties BProperties { get; }
	}
}
