/*
 * Describes one trend's layout and meaning: order number, compression flag, time step, value
 * counts, data, trend and band types, and parameter, region and signal properties. The integer and
 * float boundaries have no setters; CreateIntBoundaries and CreateFloatBoundaries are provided for
 * them.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
	[Guid("3D5B5C75-FF05-4585-9024-30186F24A7C5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface ITrendDescriptor3
	{
		int OrderNumber{get;set;}
		bool Compressed { get; set; }
		Int64 TimeStep { get; set; }
		int MaxValuesCount { get; }
		int WriteValuesCount {get;}
		IIntBoundaries IntBoundaries {get;}
		IFloatBoundaries FloatBoundaries {get;}
		ParameterProperties PProperties {get;}
		SignalTypes  SignalType {get;set;}
		ParamRegionProperties Region {get;}
		/// <summary>
		/// These three types are get-only here; ITndFile3.CreateTrend takes the same three when a
		/// trend is created.
		/// </summary>
		DataTypes TrendDataType { get; }
		TrendTypes TrendType { get; }
		BandTypes BandType { get; }
		string Description { get;set;}
		void CreateIntBoundaries();
		void CreateFloatBoundaries();
	}
}
