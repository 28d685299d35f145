/*
 * Groups tags into a family: a read-only properties object, the member tag array, and a method
 * that builds that array for a given size.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[Guid("DB9307FE-D04B-4a86-8952-6781C9BE605F")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFamily3
	{
		Family FamilyProperties { get; }
		Tag1[] FamilyMembers{get;}
		Tag1[] CreateFamilyMembers(int size);
	}
}
