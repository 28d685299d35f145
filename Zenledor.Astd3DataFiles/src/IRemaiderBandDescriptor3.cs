/*
 * Band descriptor that exposes an array of excluded relative-band descriptors, with
 * CreateBandTagsList taking a list size up front.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("21222B19-8441-48d3-AB70-77A73B9F680F")]
	public interface IRemaiderBandDescriptor3 : IBandDescriptor3
	{
		void CreateBandTagsList(int size);
		IRelBandDescriptor3[] ExcludedBands { get; } 
	}
}
