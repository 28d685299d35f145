/*
 * Holds one trend's values, with validities and states as separate sbyte arrays. Set methods take
 * a whole array, Insert methods take an array and a start index, and Get methods return one
 * element type each. HaveValidities and HaveStates report whether the two optional arrays are
 * present.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.Astd3DataFiles
{
	[ComVisible(true)]
	[Guid("B7D54B1C-304C-4f3b-8C80-CFE4E399F626")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ITrendData3
	{
		bool HaveValidities { get; }
		bool HaveStates { get; }
		void SetValues(float[] values);
		void SetValues(short[] values);
		void SetValues(UInt16[] values);
		void SetValues(byte[] values);
		void SetValues(sbyte[] values);
		void SetValues(int[] values);
		void SetValues(UInt32[] values);
		void SetValues(Int64[] values);
		/// <summary>
		/// Validities and states are always sbyte arrays, whatever type the values use.
		/// </summary>
		void SetValidities(sbyte[] validities);
		void SetStates(SByte[] states);

		void InsertValues(float[] values, uint startIndex);
		void InsertValues(Int16[] values, uint startIndex);
		void InsertValues(Int32[] values, uint startIndex);
		void InsertValues(UInt16[] values, uint startIndex);
		void InsertValues(UInt32[] values, uint startIndex);
		void InsertValues(byte[] values, uint startIndex);
		void InsertValues(sbyte[] values, uint startIndex);
		void InsertValues(Int64[] values, uint startIndex);
		void InsertValidities(sbyte[] validities, uint startIndex);
		void InsertStates(SByte[] states, uint startIndex);

		float[] GetFloatValues();
		byte[] GetByteValues();
		sbyte[] GetSByteValues();
		Int16[] GetInt16Values();
		UInt16[] GetUInt16Values();
		Int32[] GetInt32Values();
		UInt32[] GetUInt32Values();		
		/// <summary>
		/// There is no GetInt64Values, so the Int64 values passed to SetValues or InsertValues come
		/// back through this getter, giving each of the eight value types one getter.
		/// </summary>
		Int64[] GetDateTimeValues();
		sbyte[] GetValidities();
		sbyte[] GetStates();
	}
}
