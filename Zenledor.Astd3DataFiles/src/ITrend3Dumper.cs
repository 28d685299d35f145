/*
 * DumpType picks metadata only, a full dump or CSV output. ITrend3Dumper writes a dump of a named
 * trend file either to another file or to a TextWriter, filtered by a list of tags and a from-to
 * date range.
 */
using System;
using Astd3DataFileLib;
using System.IO;
using System.Runtime.InteropServices;

namespace Zenledor.Astd3DataFiles
{
	public enum DumpType : short
	{
		MetaOnly = 0,
		FullDump = 1,
		CSVDump = 2,
	}

	[Guid("9A4E9C9F-3D40-4333-BAF6-F56599DF07A1")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ITrend3Dumper
	{
		void DumpFile(string trendFileName, string dumpFileName, DumpType dumpType, string[] tagsList, System.DateTime dateFrom, System.DateTime dateTo);
		void DumpFile(string trendFileName, TextWriter dumpTextWriter, DumpType dumpType, string[] tagsList, System.DateTime dateFrom, System.DateTime dateTo);
	}
}
