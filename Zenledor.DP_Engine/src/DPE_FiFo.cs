#region Using directives

using System;

using System.Collections.Generic;

using System.Threading;

using log4net;

using Zenledor.DPE_Common;

#endregion

namespace Zenledor.DP_Engine
{
	/// <summary>
	/// DPE_FiFo class implements data storage list for DP engine data registers
	/// </summary>
	public class DPE_FiFo: Fifo
	{
		#region Data members

		// instance of logger
		ILog logger;

		// size of FiFo
		int fifo_size = int.MaxValue;

		// timeout of certain FiFo actions in miliseconds
		int timeout = int.MaxValue;

		// active list of DataNodes
		private List<DataNode> active_list;

		/// <summary>
		/// DataNode lists queue
		/// </summary>
		Queue<List<DataNode>> data_fifo = new Queue<List<DataNode>>();

		#endregion

		#region Contructor

        /// <summary>
        /// DPE_FiFo contructor
        /// </summary>
        public DPE_FiFo(int fifo_size, int timeout)
        {
            // The timeout is in milliseconds and bounds every lock wait in this class. The engine
            // passes its SysTimeout, which gives 60000 for the one-minute default.
            this.timeout = timeout;
            logger = LogManager.GetLogger(typeof(DPE_FiFo));
            this.fifo_size = fifo_size;
            data_fifo.Clear();  
        }
		#endregion

		#region Methods

		#region Access Data List

		/// <summary>
		/// Get active data list
		/// </summary>
		/// <returns>active data list, or null upon error</returns>
		public override List<DataNode> GetList()
		{
		   logger.DebugFormat("GetList() Finished.");

            // This is read without the lock. It is null before the first OpenList and after each
            // CloseList.
            return active_list;
		}

		/// <summary>
		/// Opens active data list . calls first before add many data nodes
		/// </summary>
		/// <returns>true upon success, otherwise false</returns>
		public virtual bool OpenList()
		{
			bool succeeded = true;

            logger.Debug("OpenList() started.");

			try
			{
                // All methods lock the FiFo object itself. Monitor is reentrant, so a thread
                // already holding the lock does not wait here.
                if (!Monitor.TryEnter(this, timeout))
                {
                    logger.Error("OpenList(): not possible to enter Monitor!");
                    succeeded = false;
                    return succeeded;
                }

                try
                {
                    // Any list still open is replaced here, so nodes added since an OpenList that
                    // had no CloseList are dropped.
                    active_list = new List<DataNode>();
                }
                finally { Monitor.Exit(this); }
			}
			catch (Exception e)
			{
				succeeded = false;
				logger.ErrorFormat("OpenList(): {0}", e.Message );
			}

            logger.DebugFormat("OpenList() Finished.");
            return succeeded;
		}

		/// <summary>
		/// Closes active data list and puts it to fifo
		/// </summary>
		/// <returns>true upon success, otherwise false</returns>
		public virtual bool CloseList()
		{
            bool succeeded = true;

            logger.Debug("CloseList() started.");

            try
            {
                if (!Monitor.TryEnter(this, timeout))
                {
                    logger.Error("CloseList(): not possible to enter Monitor!");
                    succeeded = false;
                    return succeeded;
                }

                try
                {
                    // CloseList without a prior OpenList enqueues null. The engine skips null
                    // batches.
                    data_fifo.Enqueue(active_list);
                    active_list = null;
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                succeeded = false;
                logger.ErrorFormat("CloseList(): {0}", e.Message);
            }

            logger.DebugFormat("CloseList() Finished.");
            return succeeded;
        }
		#endregion

		public virtual int GetCount ()
		{
			int count = 0;
            logger.Info("GetCount() started.");
            try
            {
                if (!Monitor.TryEnter(this, timeout))
                {
                    logger.Error("GetCount(): not possible to enter Monitor!");
                    // A lock timeout also returns zero, so callers cannot tell it apart from an
                    // empty queue.
                    return count;
                }

                try
                {
                    count = data_fifo.Count;
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                logger.ErrorFormat("GetCount(): {0}", e.Message);
            }
            logger.InfoFormat("GetCount() Finished = {0}", count);
            return count;
        }

		/// <summary>
		/// Removes and returns DataNode list which is front of FiFo
		/// </summary>
		/// <returns></returns>
		public virtual List<DataNode> Dequeue ()
		{
			List<DataNode> data = null;
            logger.Info("Dequeue() started.");

            try
            {
                if (!Monitor.TryEnter(this, timeout))
                {
                    logger.Error("Dequeue(): not possible to enter Monitor!");
                    return data;
                }

                try
                {
                    // Queue.Dequeue throws on an empty queue, and the catch below turns that into
                    // a null return.
                    data = data_fifo.Dequeue();
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                logger.ErrorFormat("Dequeue(): {0}", e.Message);
            }
            logger.InfoFormat("Dequeue() Finished.");
            return data;
        }
		#endregion
	}
}
