/*
 * Stores a 16-bit min and max pair that can be locked: both setters call CheckModify, which throws
 * NotSupportedException after SetModifyFags(false). New instances start writable, passing true
 * unlocks again, and getters are never blocked.
 */
using System;
namespace Zenledor.Astd3DataFiles
{
	internal sealed class IntBoundaries : IIntBoundaries
	{
		private UInt16 m_MinInt;
		private UInt16 m_MaxInt;

		public System.UInt16 MinInt
		{
			get { return m_MinInt; }
			set { CheckModify(); m_MinInt = value; }
		}

		public System.UInt16 MaxInt
		{
			get { return m_MaxInt; }
			set { CheckModify(); m_MaxInt = value; }
		}
		internal void SetModifyFags(bool fCanModify)
		{
			m_fCanModify = fCanModify;
		}
		internal void CheckModify()
		{
			if (m_fCanModify == false)
				throw new NotSupportedException();
		}
		private bool m_fCanModify = true;
	}
}
