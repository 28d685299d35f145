/*
 * Keeps a double behind Data, so Clone and other base-class reads see the real value.
 */
using System;
using Zenledor.DomainObjects;

namespace Zenledor.DPE_Common
{
	public class DataNodeDouble : DataNode
	{
		private double data;
		public double DataDouble { get{ return data; } set { data = value; } }
		public override double Data { get{ return DataDouble; } 
			set { DataDouble = (double)value; } }

		/// <summary>
		/// Sets Time from ts, while TS stays at its default 0.
		/// </summary>
		public static DataNodeDouble CreateDataNodeDouble( int regID, double value, ValidityDataTypes state, DateTime ts )
		{
			DataNodeDouble drd = new DataNodeDouble();
			drd.DataDouble = value;
			drd.RegID      = regID;
			drd.Time       = ts;
			drd.State      = state;
			return drd;
		}
	}
}
