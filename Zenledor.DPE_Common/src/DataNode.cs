/*
 * Holds one timestamped value with a validity state and a register id. The base Data always reads
 * 0 and ignores writes, so only subclasses overriding it carry a value. Clone copies Data, TS,
 * Time and State but not RegID.
 */
using System;
using Zenledor.DomainObjects;

namespace Zenledor.DPE_Common
{
	public class DataNode
	{
		private DateTime time;
		public DateTime Time { get { return time; } set { time = value; } }
		public virtual double Data { get { return 0; } set { } }
		private long ts;
		public long TS { get { return ts; } set { ts = value; } }
		private ValidityDataTypes state = ValidityDataTypes.ValidityDataTypeUndefined;
		public ValidityDataTypes State { get { return state; } set { state = value; } }

		private int reg_id = 0;
		public int RegID { get { return reg_id; } set { reg_id = value; } }

		public virtual void Clone( DataNode dest )
		{
			dest.Data  = Data;
			dest.TS    = TS;
			dest.Time  = Time;
			dest.State = State;
		}
		/// <summary>
		/// Builds a base DataNode, so the copy's Data stays 0 whatever the source held.
		/// </summary>
		public virtual Object Clone()
		{
			DataNode dest = new DataNode();
			Clone( dest );
			return dest;
		}
	}
}
