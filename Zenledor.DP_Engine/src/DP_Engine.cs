#region Using directives
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Runtime.InteropServices;

using log4net;
using Zenledor.DPE_Common;
#endregion

namespace Zenledor.DP_Engine
{
/// <summary>
/// DP_Engine class implements core DP engine
/// </summary>
	public class DP_Engine: Engine
	{
		#region Data members

		// instance of logger
		ILog logger;

        /// <summary>
        /// Instance of LogWriter used for logging DPE exceptions
        /// </summary>
        private readonly LogWriter m_LogWriter;

        /// <summary>
        /// Variable for control logging, is process succeeded
        /// </summary>
        private bool m_Succeeded;
      
        // max count of reg
		int max_registers = 1000;

		/// <summary>
		/// Array of data registers. Indexed by id of register
		/// </summary>
		private Dictionary<int, DataRegister> m_Registers = new Dictionary<int, DataRegister>();


		// bocks processing rate in miliseconds
		// each bock recalculate with this rate
		int updaterate = 1000;

		// list of inputs blocks
		List<Block> inputs = new List<Block>();

		// list of processing blocks
		List<Block> processing_blocks = new List<Block>();

		// list of outputs blocks
		List<Block> outputs = new List<Block>();

        // list of all blocks
        List<Block> blocks = new List<Block>();

		// hash table of block tags
		Hashtable blocks_tags = new Hashtable();

		// data stor;
		private DPE_FiFo fifo;

		// system timeout by default = 1 minut
		TimeSpan sys_timeout = new TimeSpan (0, 1, 0);

		/// <summary>
		/// initialize call, true if system is initialized
		/// </summary>
		bool initialized = false;

		/// <summary>
		/// activate call, true if system is activated
		/// </summary>
		bool activated = false;

		/// <summary>
		/// Thread for blocks process, it process while deactivate is called.
		/// </summary>
		bool processing_deactive = false;

		/// <summary>
		/// process thread pointer
		/// </summary>
		Thread process_thread;

		/// <summary>
		/// for deactivete 
		/// </summary>
		bool started = true;

        /// <summary>
        /// whether data should be processed synchronous or with UpdateRate delay
        /// </summary>
        bool sync_process = false;

        /// <summary>
        /// semaphore for data processing
        /// </summary>
        Semaphore sem_process = new Semaphore(0, 100);

        #endregion

		#region Constructor

        /// <summary>
        /// DP_Engine contructor
        /// </summary>
        public DP_Engine(LogWriter logWriter)
        {
            m_LogWriter = logWriter;
            m_Succeeded = true;

            logger = LogManager.GetLogger(typeof(DP_Engine));
            logger.Info("DP_Engine created.");
        }
        #endregion

		#region Public properties

        /// <summary>
        /// Max registers
        /// </summary>
        public int MaxRegisters
        {
            get { return max_registers; }
            set { max_registers = value; }
        }

        /// <summary>
        /// Registers
        /// </summary>
        /// 
        public Dictionary<int, DataRegister> Registers
        {
            get { return m_Registers; }
            set { m_Registers = value; }
        }

        /// <summary>
        /// Update Rate
        /// </summary>
        public int UpdateRate
		{
			get { return updaterate; }
			set { updaterate = value; }
		}

        /// <summary>
        /// Input Block list
        /// </summary>
        public List<Block> Inputs
        {
            get { return inputs; }
            set { inputs = value; }
        }

        /// <summary>
        /// Processing Block list
        /// </summary>
        public List<Block> ProcessingBlocks
        {
            get { return processing_blocks; }
            set { processing_blocks = value; }
        }

        /// <summary>
        /// Output Block list
        /// </summary>
        public List<Block> Outputs
        {
            get { return outputs; }
            set { outputs = value; }
        }
		#endregion

		#region DP_Engine Interface

		/// <summary>
		/// To get data node of DataRegister for write or read data [thread safe]
		/// </summary>
		/// <param name="id">id of register</param>
		/// <returns>data node access write this register</returns>
		public override DataRegister GetRegister (int id)
		{
			DataRegister reg = null;

            logger.InfoFormat("GetRegister()-{0}", id);

            try
            {
                // Init, Activate, DeActivate, DeInit and this method all lock the engine object,
                // so a lookup waits while any of them runs.
                if (!Monitor.TryEnter(this, SysTimeout))
                {
                   logger.Error("GetRegister(): not possible to enter Monitor!");
                   reg = null;
                   return reg;
                }

                try
                {
                    // This assumes ids 0 to Count - 1, as Init creates them. A negative id passes
                    // the check and throws KeyNotFoundException, which the catch turns into null.
                    if (id >= Registers.Count)
                    {
                        reg = null;
                        logger.ErrorFormat("GetRegister(): register {0} is out of range!!!", id );
                        return reg;
                    }

                    reg = Registers[id];
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                reg = null;
                logger.ErrorFormat("GetRegister(): {0}", e.Message);
            }
            return reg;
		}

		/// <summary>
		/// To get block instance from engine by tag. It is may be usefull for send
		/// specific commands for concrete block instance
		/// </summary>
		/// <param name="tag">tag reqired block</param>
		/// <returns>instance of required block, or null if not exists block with supplied tag</returns>
		public override Block GetBlock(string tag)
		{
            logger.InfoFormat("GetBlock()-{0}", tag);

            return null;
        }

		/// <summary>
		/// To get request fifo store of DP engine
		/// </summary>
		/// <returns>request fifo</returns>
		public override Fifo GetFifo()
		{
            logger.Info("GetFifo()");

			return fifo;
		}

		#endregion

		#region Methods

        /// <summary>
        /// Initialize DPEngine [thread safe],called before activate
        /// </summary>
        /// <returns>true upon success, other - false</returns>
        public override bool Init()
        {
            bool succeeded = true;
            int i;

            logger.Info("Init() started.");

            try
            {
                if (!Monitor.TryEnter(this, SysTimeout))
                {
                    succeeded = false;
                    logger.Error("Init(): not possible to enter Monitor!");
                    return succeeded;
                }

                try
                {
                    for (i = 0; i < MaxRegisters; i++)
                    {
                        // Registers get ids 0 to MaxRegisters - 1. Dictionary.Add throws on an
                        // existing key, so a second Init on the same engine fails here.
                        Registers.Add(i, new DataRegister(i));
                    }
                    logger.InfoFormat("Init(): init m_Registers[{0}] done.", MaxRegisters);

                    // The FiFo lock timeout is SysTimeout in milliseconds.
                    fifo = new DPE_FiFo(FifoSize, (int)SysTimeout.TotalMilliseconds);
                    logger.InfoFormat ("Init(): init Fifo[{0}] done.", FifoSize);

                    // assign IDs to all blocks
                    int j = 0;
                    blocks.Clear();
                    logger.InfoFormat("Init(): allocate Inputs[{0}]", Inputs.Count);

                    for (i = 0; i < Inputs.Count; i++)
                    {
                        // IDs run through Inputs, then Outputs, then ProcessingBlocks. For
                        // example, 2 inputs, 1 output and 3 processing blocks get 0-1, 2 and 3-5.
                        // This order of blocks is also the order used by Init, Activate,
                        // DeActivate and DeInit.
                        Inputs[i].ID = j++;
                        Inputs[i].Dpe = this;
                        blocks.Add(Inputs[i]);
                    }

                    logger.InfoFormat("Init(): allocate Outputs[{0}]", Outputs.Count);
                    for (i = 0; i < Outputs.Count; i++)
                    {
                        Outputs[i].ID = j++;
                        Outputs[i].Dpe = this;
                        blocks.Add(Outputs[i]);
                    }

                    logger.InfoFormat("Init(): allocate ProcessingBlocks[{0}]", ProcessingBlocks.Count);
                    for (i = 0; i < ProcessingBlocks.Count; i++)
                    {
                        ProcessingBlocks[i].ID = j++;
                        ProcessingBlocks[i].Dpe = this;
                        blocks.Add(ProcessingBlocks[i]);
                    }

                    logger.InfoFormat("Init(): allocate done[{0}]", j);

                    //for property blocks
                    for (i = 0; i < blocks.Count; i++)
                    {
                        // Empty and "Undefined" tags are not indexed and may repeat.
                        if ((blocks[i].Tag != "") && (blocks[i].Tag != "Undefined"))
                        {
                            if (blocks_tags.Contains(blocks[i].Tag))
                            {
                                logger.ErrorFormat("Init(): double definition of tag:{0}",
                                    blocks[i].Tag);
                            }

                            // Hashtable.Add throws on a key already present. A repeated tag
                            // therefore ends Init with false after the error above, and no block
                            // is initialized.
                            blocks_tags.Add(blocks[i].Tag, blocks[i]);
                        }
                    }

                    // init blocks
                    for (i = 0; i < blocks.Count; i++)
                    {
                        logger.InfoFormat("Init(): init block[{0}] - {1}", blocks[i].ID, blocks[i].Tag);
                        blocks[i].Init();
                    }

                    logger.InfoFormat("Init(): init blocks[{0}] done.", blocks.Count);
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                succeeded = false;
                logger.ErrorFormat("Init(): {0}", e.Message);
            }

            logger.InfoFormat("Init() Finished = {0}", succeeded);

            // control, that someone call this function first
            initialized = succeeded;
            return succeeded;
        }

        /// <summary>
        /// Activate all blocks in DP engine [thread safe]
        /// </summary>
        /// <returns>true upon success, other -false</returns>
        public override bool Activate()
        {
            bool succeeded = true;
            int i;

            logger.Info("Activate() started.");

            if (!initialized)
            {
                // call this functiuon without Init is violation of DP_Engine algoritm
                logger.FatalFormat ("Activate(): System not Initialized!!! Please call Init() first."); 
                return false;
            }

            try
            {
                if (!Monitor.TryEnter(this, SysTimeout))
                {
                    succeeded = false;
                    logger.Error("Activate(): not possible to enter Monitor!");
                    return succeeded;
                }

                try
                {
                    for (i = 0; i < blocks.Count; i++)
                    {
                        blocks[i].Activate();
                    }

                    //while not deactivate started = true and blocks processing execution
                    Time = DateTime.Now.ToUniversalTime().ToLocalTime();
                    // started must be true before the thread starts. After an earlier DeActivate
                    // it is false, and the loop would exit at once.
                    started = true;

                    // create  thread for blocks processing
                    process_thread = new Thread(new ThreadStart(BlocksProcessingThread));
                    // The processing thread copies the caller's cultures, so blocks format and
                    // parse values as the calling thread does.
                    process_thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    process_thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    process_thread.Priority = ThreadPriority.BelowNormal;
                    process_thread.Start();
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                succeeded = false;
                logger.ErrorFormat("Activate(): {0}", e.Message);
            }

            // control that someone called this functiuon before rest DPE function
            activated = succeeded;

            logger.InfoFormat("Activate() Finished = {0}", succeeded);
            return succeeded;

        }

        /// <summary>
        /// Deactivate all blocks in DP engine , it is call during close application [thread safe]
        /// </summary>
        /// <returns>true upon success, other -false</returns>
        public override bool DeActivate()
        {
            bool succeeded = true;
            int i;
            logger.Info("DeActivate() started.");

            try
            {
                if (!Monitor.TryEnter(this, SysTimeout))
                {
                    succeeded = false;
                    logger.Error("DeActivate(): not possible to enter Monitor!");
                    return succeeded;
                }

                try
                {
                    // The engine lock stays held through the wait below. GetRegister and the other
                    // engine calls wait for it meanwhile.
                    started = false;

                    //waite until termination of Thres
                    for (i = 0; i < 1; i++)
                    {                       
                        // The loop runs once. The thread gets a single UpdateRate to finish its
                        // cycle and set processing_deactive.
                        if (processing_deactive)
                            break;
 
                        Thread.Sleep(UpdateRate);
                    }

                    // try to abort process thread
                    if (!processing_deactive)
                    {
                        // Abort raises ThreadAbortException in the thread. The loop's catch cannot
                        // hold it back, so the thread ends without setting processing_deactive.
                        process_thread.Abort();
                    }

                    // deactivate all blocks
                    for (i = 0; i < blocks.Count; i++)
                    {
                        blocks[i].DeActivate();
                    }
                }
                finally { Monitor.Exit(this); }
            }
            catch (Exception e)
            {
                succeeded = false;
                logger.ErrorFormat("DeActivate(): {0}", e.Message);
            }

            logger.InfoFormat("DeActivate() Finished = {0}", succeeded);
            // control, that someone call this function after Activate
            activated = !succeeded;
            return succeeded;
        }
		/// <summary>
		/// Deinit all blocks, it is call before exit [thread safe]
		/// </summary>
		/// <returns>true upon success, other false</returns>
        public override bool DeInit()
        {
            bool succeeded = true;
            int i;
            logger.Info("DeInit() started.");

            try
            {
                if ( !Monitor.TryEnter(this, SysTimeout) )
                {
                    succeeded = false;
                    logger.Error ("DeInit(): not possible to enter Monitor!");
                    return succeeded;
                }

                try
                {
                    for (i = 0; i < blocks.Count; i++)
                    {
                        blocks[i].DeInit();
                    }
                }
                finally { Monitor.Exit (this); }
            }
            catch (Exception e)
            {
                succeeded = false;
                logger.ErrorFormat("DeInit(): {0}", e.Message);
            }

            // control, that someone call this function after DeActivate
            initialized = !succeeded;

            logger.InfoFormat("DeInit() Finished = {0}", succeeded);
            return succeeded;
        }

        /// <summary>
        /// Called when engine detect critical error processing this in some fifo method
        /// </summary>
        /// <param name="data">information about critical error</param>
        public override void OnCriticalError (string data)
        {
            logger.FatalFormat ("OnCriticalError() - {0}", data);

            // inherited method
            base.OnCriticalError (data);
        }

		/// <summary>
		/// system timeout for all service calls
		/// </summary>
		public TimeSpan SysTimeout
		{
			get { return sys_timeout; }
			set { sys_timeout = value; }
		}

        /// <summary>
        /// System timeout. able to load/save through config files
        /// </summary>
        public string SysTimeout_Value
        {
            get { return XmlConvert.ToString(SysTimeout); }
            // The value uses the XML duration form, such as "PT1M" for the one-minute default. An
            // empty or null value gives TimeSpan.Zero. With that, every engine TryEnter, and every
            // FiFo made by a later Init, gives up at once if the lock is held.
            set { SysTimeout = String.IsNullOrEmpty(value) 
                            ? TimeSpan.Zero
                            : XmlConvert.ToTimeSpan(value); }
        }

        /// <summary>
        /// Get system timeout
        /// </summary>
        /// <returns>system timeout</returns>
        public override TimeSpan GetSysTimeout()
        {
            return SysTimeout;
        }

        /// <summary>
        /// Get blocks update rate
        /// </summary>
        /// <returns>udaterate in miliseconds</returns>
        public override int GetUpdaterate()
        {
            return UpdateRate;
        }

		/// <summary>
		/// Blocks processing thread function
		/// </summary>

		void BlocksProcessingThread()
		{
			// DeActivate clears started. The running cycle, including its wait, finishes before
			// the loop ends.
			while (started)
			{
			    try
			    {
					// The wait below is measured from tc, so input, processing and output time all
					// count toward UpdateRate.
					DateTime tc = DateTime.Now;

					// open fifo for writing data
					fifo.OpenList ();
					for (int i = 0; i < Inputs.Count; i++)
					{
						Inputs[i].Execute ();
					}

                    if (SyncProcess)
                    {
                        // In sync mode this release lets the WaitOne at the end of the cycle
                        // return at once, so cycles run back to back without the UpdateRate delay.
                        sem_process.Release ();
                    }

					// close fifo for writing data
					fifo.CloseList ();

					// Process fifo data until fifo is not empty
					int count = fifo.GetCount ();
                    // The count is read once. Batches enqueued while these run wait for the next
                    // cycle.
                    for (int i = 0; i < count; i++)
					{
						List<DataNode> data = fifo.Dequeue();
						ProcessDataRegs(data);
					}

					DateTime tm = DateTime.Now;
					TimeSpan td = tm - tc;

					// wait until update rate will be the same...
					if (td.TotalMilliseconds < UpdateRate)
					{
						// Example: with UpdateRate 1000 and a 300.4 ms cycle, 1000 - 300 = 700 ms
						// is waited, so cycles start about once a second. A cycle of 1000 ms or
						// more starts the next one at once.
						int ms_wait = UpdateRate - (int)td.TotalMilliseconds;
                        if (ms_wait > 0)
                        {
                            sem_process.WaitOne(ms_wait);
                        }
					}
					else
					{
						// take back the release of this cycle, if any, without waiting
						sem_process.WaitOne(0);
					}
			    }
			    catch (Exception e)
			    {
			        // An exception does not end the loop. If an input block throws, CloseList is
			        // skipped and the next OpenList replaces the list, so the nodes from that
			        // cycle are dropped.
			        logger.ErrorFormat("BlocksThread(): {0}", e.Message);
			    }
			}

			// sated that thread is going deactivate
			processing_deactive = true;
		}

	    public bool SyncProcess
	    {
            get { return sync_process;}
            set { sync_process = value;}
	    }

		/// <summary>
		/// process data registers, and call all processing blocks
		/// </summary>
		/// <param name="data">data for processing</param>
		private void ProcessDataRegs (List<DataNode> data)
		{
            // CloseList enqueues null when no list was open.
            if (data == null)
            {
                return;
            }

			// state and reg only feed the error log. State 0 is register writing, 1 is processing
			// blocks and 2 is output blocks. reg holds the loop index within that phase, not a
			// register id.
			int state = -1;
			int reg = -1;
			string block_tag="";
			  
			try
			{
			    logger.InfoFormat("ProcessDataRegs() data.Count = {0}", data.Count);

                state = 0;
				for (int i = 0; i < data.Count; i++)
				{
				    logger.DebugFormat("ProcessDataRegs() data[{0}].RegID = {1}", i, data[i].RegID);

                    reg = i;
					// A RegID with no register throws KeyNotFoundException. This ends the batch,
					// so its remaining nodes and all processing and output blocks are skipped for
					// it.
					DataRegister dataregister = Registers[data[i].RegID];
                    // Nodes are written in list order. When a batch holds several nodes for one
                    // register, processing blocks see only the last one.
                    dataregister.Data = data[i];

				    logger.InfoFormat("ProcessDataRegs: time={0}, id={1}, ts={2}, data={3}", 
				                      data[i].Time, data[i].RegID, data[i].TS, data[i].Data);
                                                                          
				}

				logger.InfoFormat("ProcessDataRegs() ProcessingBlocks.Count = {0}", ProcessingBlocks.Count);

				state = 1;

                for (int i = 0; i < ProcessingBlocks.Count; i++)
				{
					reg = i;
					block_tag = ProcessingBlocks[i].Tag;
					ProcessingBlocks[i].Execute();
				}

                // store end current calculation time
                CalculationEndTime = DateTime.Now;

				logger.InfoFormat("ProcessDataRegs() Outputs.Count = {0}", Outputs.Count);

				state = 2;

                for (int i = 0; i < Outputs.Count; i++)
				{
					reg = i;
					Outputs[i].Execute();
				}

                // This re-arms the one-time LogWriter report in the catch below. LogWriter
                // therefore gets the first exception after each complete batch, while logger
                // records every one.
                m_Succeeded = true;
            }
			catch (Exception e)
			{
                //Log exception to LogWriter but do this only first(m_succeeded avoid too big amounts of exception that might occur in DPE_Engine on every input data ).
                if (m_Succeeded)
                {
                    m_LogWriter.WriteErrorMessage(e.ToString());
                    m_Succeeded = false;
                }
				logger.ErrorFormat ("ProcessDataRegs(): state={0}, reg={1}, block_tag = {2}, ex: {3}", 
					state, reg, block_tag, e.Message);

				COMException ce = e as COMException;
				if (ce != null)
				{
					// ErrorCode holds the HRESULT of the failed COM call.
					logger.ErrorFormat("ProcessDataRegs(): hr = {0}", ce.ErrorCode);
				}

				logger.Error("ProcessDataRegs():", e); // log exception details ...
			}

		}
		#endregion
	}
}
