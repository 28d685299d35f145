/*
 * Band descriptor with relative-band properties plus tacho-parameter and phase tags; the phase tag
 * has no setter, and the interface offers CreatePhaseTag instead.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("C96FAF2B-541E-4fb2-BC46-EEA054AB770F")]
	public interface IRelBandDescriptor3 : IBandDescriptor3
	{
		RelBandProperties RBProperties { get; }
		Tag1 TachoParameterTag { get; }
		Tag1 PhaseTag { get; }
		void CreatePhaseTag();
	}
}
