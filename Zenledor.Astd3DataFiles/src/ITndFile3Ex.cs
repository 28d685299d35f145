/*
 * Adds overloads of GetTrendData that take a start index, or a start and an end index, plus
 * GetLastTrendData for a trend.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[Guid("CEBEAE4A-2F9D-4124-B206-0A9F71482A7C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ITndFile3Ex : ITndFile3
	{
		ITrendData3 GetTrendData(int trendIndex, UInt32 startIndex, UInt32 endIndex);
		ITrendData3 GetTrendData(int trendIndex, UInt32 startIndex);
		ITrendData3 GetLastTrendData(int trendIndex);
	}
}
