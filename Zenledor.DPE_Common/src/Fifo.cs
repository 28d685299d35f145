using System.Collections.Generic;

namespace Zenledor.DPE_Common
{
	/*
	 * FIFO - virtual buffer allowing propagation of data.
	 */
	public class Fifo
	{
		/// <summary>
		/// Returns null rather than an empty list; callers must check for null.
		/// </summary>
		public virtual List<DataNode> GetList()
		{
			return null;
		}
	}
}
