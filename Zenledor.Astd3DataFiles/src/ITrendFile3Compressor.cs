/*
 * Internal dual COM interface with a single operation that compresses a source file into a
 * destination file, both given by name.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[Guid("716F1062-BEE7-48e2-9F0E-8C80B29451BD")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	internal interface ITrendFile3Compressor
	{
		void Compress(string srcFileName, string dstFileName);
	}
}
