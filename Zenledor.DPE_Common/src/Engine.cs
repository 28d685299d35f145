using System;

namespace Zenledor.DPE_Common
{
	public class Engine
	{
		private string log_level = "WARN";
		public string LogLevel 
		{ 
			get { return log_level;} 
			set { log_level = value;} 
		}

		// Calculating functions
		public virtual DataRegister GetRegister( int id )
		{
			// The base engine holds no registers or blocks, so lookups return null and callers
			// must handle that.
			return null;
		}
		public virtual Block GetBlock( string tag )
		{
			return null;
		}

		// FIFO providing functions
		public virtual Fifo GetFifo()
		{
			return null;
		}
		/// <summary>
		/// Defaults to Int32.MaxValue unless configured.
		/// </summary>
		private int fifo_size = Int32.MaxValue;
		public int FifoSize { get { return fifo_size; } set { fifo_size = value; } }

		// Core execution hooks
		//
		// Here the engine is responsible to call hooks where applicable.
		public virtual bool Init()
		{ bool result = true; return result; }
/* Initialize engine here, check if all specified input(reg,block) 
 * and output(reg) declarations are corresponding to existing ones.
 * Also do memory allocation if needed, i.e. to avoid memory allocations during
 * this->Execute().  */
		public virtual bool Activate() { bool result = true; return result; }

		/* Start/enable engine here. */
		public virtual bool Execute() { bool result = true; return result; }
		/* Stop/disable engine here. */
		public virtual bool DeActivate() { bool result = true; return result; }

		public virtual bool DeInit() { bool result = true; return result; }

/*
 * Errors may cause the DPE to terminate execution.
 */
		public delegate void CriticalErrorType( string data );
		public event CriticalErrorType CriticalError;
		/// <summary>
		/// With no subscribers the error is dropped without any notice.
		/// </summary>
		public virtual void OnCriticalError( string data )
		{
			if ( CriticalError != null )
				CriticalError( data );
		}

/*
 * Used by blocks like Ret to timeout.
 */
		public virtual TimeSpan GetSysTimeout()
		{ return new TimeSpan( 0 ); }

		/// <summary>
		/// Base engine reports zero; derived engines supply the real rate.
		/// </summary>
		public virtual int GetUpdaterate()
		{ return 0; }

		public DateTime Time { get { return m_time; } set { m_time = value; } }
		/// <summary>
		/// Starts at DateTime.MinValue until the engine sets it; CalculationEndTime has the same
		/// default.
		/// </summary>
		private DateTime m_time= new DateTime();
		public DateTime CalculationEndTime { get { return m_CalculationEndTime; } set{ m_CalculationEndTime = value;}}
		private DateTime m_CalculationEndTime;
	}
}
