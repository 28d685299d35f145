/*
 * Copies inputs to outputs while limiting how often they are written. Inputs whose register
 * numbers are listed in the configuration are copied only when the write period elapses. Every
 * other input is copied when its status or rounded value changes, or when the period elapses. A
 * timer started in Config sets an AutoResetEvent each period, and Execute consumes that signal
 * once per cycle. Init sizes the change-tracking arrays and must run before Execute; DeInit
 * disposes the timer and the event.
 */
using System;
using System.Collections.Generic;
using CPE_Lib;
using System.Xml;
using System.Threading;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_CliSrvCommon;

namespace Zenledor.DPEMethodicTests
{
	public class ParamWriteThroughMethodic : CPE_Methodic
	{
		private const string	CONTINUAL_INPUTS_WRITE_PERIOD_XPATH		= "@WritePeriodMs";
		private const string	CONTINUAL_INPUT_REGISTER_NUM_XPATH		= "ContinualInputs/Registers/Register/@Num";
		
		/// <summary>
		/// Configured periods below this are rejected by Config.
		/// </summary>
		private const int		WRITE_PERION_MIN_MS		= 1000;
		
		readonly Timer m_Timer;
		readonly AutoResetEvent m_WritePeriodElapsed;
		
		readonly HashSet<int> m_ContinualInputNums;
		int m_WritePeriodMs;

		int[]					m_InpData;
		CPE_ValidityDataTypes[]	m_InpStatus;

		/// <summary>
		/// Runs on a timer thread. The event stays set until Execute consumes it, so several
		/// periods that elapse between two Execute calls cause only one write.
		/// </summary>
		void TimerCallback( object state )
		{
			m_WritePeriodElapsed.Set();
		}


		public ParamWriteThroughMethodic()
		{
			m_WritePeriodElapsed = new AutoResetEvent(false);
			m_Timer = new Timer(TimerCallback);
			
			m_ContinualInputNums = new HashSet<int>();
		}

		public override void Init( Slice data )
		{
			base.Init( data );
			
			m_InpData	= new int[ data.InputData.Length ];

			m_InpStatus	= new CPE_ValidityDataTypes[ data.InputStatus.Length ];
			// Every remembered status starts as NotFlowUp, so the first Execute writes each input
			// whose current status differs from it.
			for( int i = m_InpStatus.Length; i-- > 0; )	m_InpStatus[ i ] = CPE_ValidityDataTypes.NotFlowUp;
		}

		public override void DeInit()
		{
			m_Timer.Dispose();
			m_WritePeriodElapsed.Close();
			
			base.DeInit();
		}

		public override bool Config( string data, CPE_DataBlobAccess data_access )
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( data );

			XmlNode node = doc.SelectSingleNode("MethodicConfig");

			XmlNodeList continualInputRegisterNumNodes = node.SelectNodes(CONTINUAL_INPUT_REGISTER_NUM_XPATH);
			foreach( XmlNode continualInputRegisterNumNode in continualInputRegisterNumNodes )
			{
				string continualInputRegisterNumValue = ((XmlAttribute)continualInputRegisterNumNode).Value;
				int continualInputRegisterNum;
				// A register number is used as an input index in Execute. An unparsable or
				// repeated number makes the whole Config fail.
				if( !int.TryParse( continualInputRegisterNumValue, out continualInputRegisterNum ) )
				{
					LogWriter.WriteWarningMessage(string.Format("Методика записи в Сервер диагностики: недопустимое значение ({0} = {1})", CONTINUAL_INPUT_REGISTER_NUM_XPATH, continualInputRegisterNumValue));
					return false;
				}
				
				if( m_ContinualInputNums.Contains(continualInputRegisterNum) )
				{
					LogWriter.WriteWarningMessage(string.Format("Методика записи в Сервер диагностики: повторяющееся значение ({0} = {1})", CONTINUAL_INPUT_REGISTER_NUM_XPATH, continualInputRegisterNum));
					return false;
				}
				
				m_ContinualInputNums.Add(continualInputRegisterNum);
			}
			
			// With no continual inputs, the period stays 0 and the timer is never started.
			// writePeriodElapsed is then always false, and ordinary inputs are written only on
			// change.
			m_WritePeriodMs = 0;
			if( m_ContinualInputNums.Count > 0 )
			{
				XmlNode	continualInputsWritePeriodNode = node.SelectSingleNode(CONTINUAL_INPUTS_WRITE_PERIOD_XPATH);
				if( continualInputsWritePeriodNode == null )
				{
					LogWriter.WriteWarningMessage(string.Format("Методика записи в Сервер диагностики: не задан {0}", CONTINUAL_INPUTS_WRITE_PERIOD_XPATH));
					return false;
				}
				
				string continualInputsWritePeriodValue = ((XmlAttribute)continualInputsWritePeriodNode).Value;
				// Rejects a value that is not an integer, and any period below 1000 ms.
				if( !int.TryParse( continualInputsWritePeriodValue, out m_WritePeriodMs ) || m_WritePeriodMs < WRITE_PERION_MIN_MS )
				{
					LogWriter.WriteWarningMessage(string.Format("Методика записи в Сервер диагностики: недопустимое значение ({0} = {1})", CONTINUAL_INPUTS_WRITE_PERIOD_XPATH, continualInputsWritePeriodValue));
					return false;
				}
				
				// A due time of 0 fires the first callback at once, so the next Execute writes
				// every input that is not Async.
				if( !m_Timer.Change( 0, m_WritePeriodMs ) )
				{
					LogWriter.WriteErrorMessage("Методика записи в Сервер диагностики: таймер в деинициализированном состоянии");
					return false;
				}
			}

			return true;
		}

		public override void Execute()
		{
			// Polls without blocking. A successful wait also resets the event, so one flag value
			// covers the whole loop of this cycle.
			bool writePeriodElapsed = m_WritePeriodElapsed.WaitOne( 0, false );
			
			for( int i = 0; i < SliceData.InputData.Length; ++i )
			{
				// Inputs with Async status are never copied, whatever their value or the period.
				if( SliceData.InputStatus[ i ] != CPE_ValidityDataTypes.Async )
				{
					if( m_ContinualInputNums.Contains(i) )
					{
						if( writePeriodElapsed )
						{
							SliceData.OutputData[ i ] = SliceData.InputData[ i ];
							SliceData.OutputStatus[ i ] = SliceData.InputStatus[ i ];
						}
					}
					else
					{
						bool isValid = CommonRoutines.ValidityIsValid( SliceData.InputStatus[ i ] );
						// An invalid input is remembered as 0, so only a change of its status
						// triggers a write. Valid values are compared after rounding to an
						// integer.
						int tmpData = isValid? (int)Math.Round( SliceData.InputData[ i ] ) : 0;

						// Example: the remembered value is 10 with the same valid status. Input
						// 10.4 rounds to 10 and is not written; input 10.6 rounds to 11 and is
						// written.
						if( writePeriodElapsed || SliceData.InputStatus[ i ] != m_InpStatus[ i ] || ( isValid && tmpData != m_InpData[ i ] ) )
						{
							m_InpData[ i ] = tmpData;
							m_InpStatus[ i ] = SliceData.InputStatus[ i ];

							SliceData.OutputData[ i ] = SliceData.InputData[ i ];
							SliceData.OutputStatus[ i ] = SliceData.InputStatus[ i ];
						}
					}
				}
			}
		}		

		/// <summary>
		/// Supplies no polynomial or constant values.
		/// </summary>
		public override void FillConfigData(MethodicConfigDataDO methodicConfigData)
		{
		}
	}
}
