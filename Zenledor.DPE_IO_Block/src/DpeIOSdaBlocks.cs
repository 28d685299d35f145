/*
 * Three pipeline blocks move values between the DPE and outside servers. The input block registers
 * a tag request on connect. On each run it reads one data snapshot and adds a timestamped
 * DataNodeDouble to the DPE FIFO list for every configured float tag. The output block sorts its
 * tags into diagnosis, recommendation and regime lists in OnInit and loads regime converters in
 * OnConnect. On each run it writes the registers whose validity is not absent through the Lpb
 * connector. The diagnostic-server block first tracks a stationary-mode register, then sends valid
 * regime values with warning or alarm status to a diagnostic writer. OnInit must run before
 * OnConnect, because OnConnect reads the tag lists it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using log4net;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;
using Zenledor.DPE_Common;
using Zenledor.Sdko2FacadeAdapter;
using Request = Zenledor.Sdko2FacadeAdapter.LpbSrvConnector.Request;
using ExternalParameter = Zenledor.Sdko2FacadeAdapter.LpbSrvConnector.ExternalParameter;
using Zenledor.TagConversionUtilsLib;
using Zenledor.VD_SCADA_CliSrvCommon;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.DPE_IO_Block
{
	#region IO блок сервера SDA ленточных машин

	internal class DPEInputSDABlock : DpeIOSdaBlockBase, ICloneable
	{
		#region .slots

		/// <summary>
		/// Built in OnInit from SDATags, in the same order, and passed to RegisterEDRequest on
		/// connect.
		/// </summary>
		private List<Tag1>  m_Tags;

		private Request     m_ReqID;
		/// <summary>
		/// Holds the maps from tag ID to array index in EDData: FloatTags into FloatValues,
		/// ValidityTags into Validities, FileTimeTags into FileTimeValues.
		/// </summary>
		private EDConfig    m_EDConfig;

		/// <summary>
		/// Maps a time tag to its index in FileTimeValues; OnInit starts it empty and OnConnect
		/// replaces it with the configuration's map.
		/// </summary>
		private Dictionary<long, int> m_timeTags;
		private long        m_timeIntTag;

		#endregion

		public DPEInputSDABlock(System.Threading.EventWaitHandle terminateEvent,
			Sdko2FacadeAdapter.LogSrvConnector logSrvConnector)
			: base(typeof(DPEInputSDABlock), terminateEvent, logSrvConnector)
		{
		}

		protected override void OnConnect()
		{
			lock (m_LpbSrvConnectorLock)
			{
				// Both registration and config lookup run under their connector locks, so a block
				// cannot use a connector while another call holds it.
				m_ReqID = m_LpbSrvConnector.RegisterEDRequest(ShopID, MachineID, m_Tags);
			}
			lock (s_CfgSrvConnectorLock)
			{
				m_EDConfig = m_ReqID.GetEDConfig(s_CfgSrvConnector);
			}

			m_timeTags = m_EDConfig.FileTimeTags;
			m_timeIntTag = TagConverter.MakeCommonIntTag(CommonTagIDs.Time);
		}

		protected override bool OnInit()
		{
			// Capacity matches SDATags, since every node contributes exactly one tag.
			m_Tags = new List<Tag1>(SDATags.Count);
			foreach (SDANode node in SDATags)
            {               
				m_Tags.Add(new Tag1(node.SDATagID));
            }

			m_timeTags = new Dictionary<long, int>();

			return true;
		}

		protected override void OnExecute()
		{
			try
			{
				EDData edData = m_ReqID.GetEDData();
				List<DataNode> outData = Dpe.GetFifo().GetList();

				m_Logger.InfoFormat("OnExecute:: datas.add start ({0})", SDATags.Count);

				DateTime time = DateTime.Now;
				// If the configuration has no entry for the common time tag, index 0 is used, i.e.
				// the first file-time value.
				int timeValueInd = 0;

				foreach (SDANode node in SDATags)
				{
					// Only tags present in FloatTags produce a data node; all others are logged
					// and skipped.
					if (m_EDConfig.FloatTags.ContainsKey(node.SDATagID) == true)
					{
						if (m_timeTags.ContainsKey(m_timeIntTag) == true)
						{
							timeValueInd = m_timeTags[m_timeIntTag];
						}
						// The index is the same for every tag, so all nodes of one run get the
						// same local timestamp, which is also stored in Dpe.Time.
						time = DateTime.FromFileTimeUtc(edData.FileTimeValues[timeValueInd]).ToLocalTime();
						Dpe.Time = time;

						DataNodeDouble dataNode = CreateDataNodeDouble(edData, node, time);
						m_Logger.InfoFormat("OnExecute:: datas.add [{0}], tag={1}, State = {2}", node.NodeID, node.SDATagID, dataNode.State);

						outData.Add(dataNode);
					}
					else
					{
						m_Logger.InfoFormat("OnExecute:: datas. ignore [{0}], tag={1}", node.NodeID, node.SDATagID);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while reading, such as a missing array index, sets
				// m_ConnectionBroken; nodes already added to outData before the exception stay
				// there.
				lock (this)
				{
					m_ConnectionBroken = true;
				}
				m_Logger.ErrorFormat("Execute()[{0}]: Tag={1}, ex={2}", ID, Tag, ex.Message);
			}
		}

		private DataNodeDouble CreateDataNodeDouble(EDData edData, SDANode node, DateTime time)
		{
			DataNodeDouble dataNode = new DataNodeDouble();
			
			// When the tag has no validity entry, State stays as the raw value -1 cast to
			// ValidityDataTypes.
			dataNode.State = (ValidityDataTypes)(-1);
			if (m_EDConfig.ValidityTags.ContainsKey(node.SDATagID) == true)
			{
				dataNode.State = edData.Validities[m_EDConfig.ValidityTags[node.SDATagID]];
			}


			dataNode.RegID = node.NodeID;
			dataNode.Time = time;
			dataNode.DataDouble = edData.FloatValues[m_EDConfig.FloatTags[node.SDATagID]];

			return dataNode;
		}

		#region ICloneable Members

		/// <summary>
		/// Only Dpe and SDATags are copied; the clone's tag list, request and configuration stay
		/// unset until its own OnInit and OnConnect run.
		/// </summary>
		public object Clone()
		{
			DPEInputSDABlock block = new DPEInputSDABlock(m_TerminateEvent, m_LogSrvConnector)
			{
				Dpe = Dpe,
				SDATags = SDATags
			};

			return block;
		}

		#endregion
	}
	#endregion

	#region OutputCommonBlock

	internal class DPEOutputSDABlock : DpeIOSdaBlockBase, ICloneable
	{
		private const uint INFINITE = 0xFFFFFFFF;

		private const float LOGIC_ONE_FLOAT_MIN_VALUE = 0.99f;	//MIN значение для считания, что релейный выход сработал в float представлении

		/// <summary>
		/// Keyed by regime tag ID and filled in OnConnect; CreateExternalRegimeParamParam reads it
		/// for every regime value it converts.
		/// </summary>
		private  Dictionary<long, UInt16ToSingleConverter> m_ParamConverters; 

		#region НАБОРЫ ТЭГОВ

		/// <summary>
		/// Protected so the diagnostic-server subclass can test tag membership in its own Execute.
		/// </summary>
		protected readonly List<long> m_RegimeParamTags;
        private readonly List<long> m_RecommendationTags;
		private readonly List<long> m_DiagnosesTags;
	    protected readonly LogWriter m_LogWriter;

		#endregion

		public DPEOutputSDABlock(LogWriter logWriter, EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
			: base(typeof(DPEOutputSDABlock), terminateEvent, logSrvConnector)
		{
			m_RegimeParamTags = new List<long>();
            m_RecommendationTags = new List<long>();
            m_DiagnosesTags = new List<long>();
			m_LogWriter = logWriter;
		}


		protected override void OnConnect()
		{
			UInt16ToSingleConverter[] paramConverters = null;
			if(m_RegimeParamTags != null)
			{
				m_ParamConverters = new Dictionary<long, UInt16ToSingleConverter>(m_RegimeParamTags.Count);
				lock(s_CfgSrvConnectorLock)
				{
					paramConverters = s_CfgSrvConnector.GetParamConverters(ShopID, MachineID, m_RegimeParamTags);
				}
			}
			if (paramConverters != null)
			{
				// The converter array is read as parallel to m_RegimeParamTags: the i-th converter
				// belongs to the i-th tag.
				for (int i = 0; i < m_RegimeParamTags.Count; i++)
				{
					m_ParamConverters[m_RegimeParamTags[i]] = paramConverters[i];
				}    
			}
		}

		protected override bool OnInit()
		{
			if (SDATags != null)
			{
				foreach (SDANode node in SDATags)
				{					
					ushort stationID = 0;
					ushort tmpInt = 0;
					ElementTagIDs elemTag = ElementTagIDs.BOF;
					// The three checks are independent, so one tag may land in more than one list.
					if (TagConverter.SplitElementTag(node.SDATagID, out stationID, out elemTag, out tmpInt) == true && elemTag == ElementTagIDs.DiagnosesWord)
					{
						m_DiagnosesTags.Add(node.SDATagID);
					}

					MachineTagIDs machTag = MachineTagIDs.BOM;
					if (TagConverter.SplitMachineTag(node.SDATagID, out machTag, out tmpInt) == true && machTag == MachineTagIDs.RecomendationWord)
					{
						m_RecommendationTags.Add(node.SDATagID);
					}

					if(TagConverter.ExtractTagPrefix(node.SDATagID) == TagPrefixes.Regime)
					{
						m_RegimeParamTags.Add(node.SDATagID);
					}
				}
			}

			return true;
		}

		protected override void OnExecute()
		{
            if(SDATags != null)
            {
                List<ExternalParameter> outParams = new List<ExternalParameter>();
	            List<ExternalParameter> outRecommList = new List<ExternalParameter>();
	            List<ExternalParameter> outDiagList = new List<ExternalParameter>();

                foreach (SDANode node in SDATags)
                {
                    // Registers with no data or with an absent validity are left out of every
                    // list.
                    DataRegister reg = Dpe.GetRegister(node.NodeID);
                    ValidityDataTypes validity = ValidityDataTypes.ValidityDataTypeAbsent;
                    if(reg.Data != null)
                    {
                        validity = reg.Data.State;
                    }
                    if (validity != ValidityDataTypes.ValidityDataTypeAbsent)
                    {
                        // A tag found in several lists gets a separate parameter for each.
                        if (m_DiagnosesTags.Contains(node.SDATagID))
                        {
                            ExternalParameter param = CreateExternalDiagRecomParam(node, reg);
                            outDiagList.Add(param);
                        }

                        if (m_RecommendationTags.Contains(node.SDATagID))
                        {
                            ExternalParameter param = CreateExternalDiagRecomParam(node, reg);
                            outRecommList.Add(param);
                        }

                        if (m_RegimeParamTags.Contains(node.SDATagID))
                        {
                            ExternalParameter param = CreateExternalRegimeParamParam(node, reg);
                            outParams.Add(param);
                        }
                    }
                }

                // All writes happen under one hold of the connector lock, in a fixed order: regime
                // params, then diagnoses, then recommendations; an empty list is not written.
                lock(m_LpbSrvConnectorLock)
                {
                    if (outParams.Count > 0)
                    {
                        m_Logger.Debug("OnExecute: Write regime params to SDA begin");
                        m_LpbSrvConnector.WriteData(ShopID, MachineID, INFINITE, outParams);
                        m_Logger.Debug("OnExecute: Write regime params to SDA end");
                    }

                    if (outDiagList.Count > 0)
                    {
                        m_Logger.Debug("OnExecute: Write diagnoses to SDA begin");
                        m_LpbSrvConnector.WriteRecomDiag(ShopID, MachineID, INFINITE, outDiagList);
                        m_Logger.Debug("OnExecute: Write diagnoses to SDA end");
                    }

                    if (outRecommList.Count > 0)
                    {
                        m_Logger.Debug("OnExecute: Write recommendations to SDA begin");
                        m_LpbSrvConnector.WriteRecomDiag(ShopID, MachineID, INFINITE, outRecommList);
                        m_Logger.Debug("OnExecute: Write recommendations to SDA end");
                    }
                }
            }
		}

        private ExternalParameter CreateExternalRegimeParamParam(SDANode node, DataRegister reg)
        {
            ushort value = 0;
            ValidityDataTypes validity = (ValidityDataTypes)(-1);			
            if(reg.Data != null)
            {        
                validity = reg.Data.State;
                // The indexer needs a converter for this tag, so OnConnect must have loaded one
                // before the first run.
                var converter = m_ParamConverters[node.SDATagID];
                value = converter.MinWord;
                float regValue = Convert.ToSingle(reg.Data.Data);
                // Values are clamped. With MinSingle 0 and MaxSingle 100: -5 gives MinWord, 150
                // gives MaxWord, and 50 gives InverseConvert(50).
                if (regValue > converter.MinSingle)
                {
                    value = converter.MaxWord;
                    if (regValue < converter.MaxSingle)
                    {
                        value = m_ParamConverters[node.SDATagID].InverseConvert(regValue);
                    }
                }
            }
            // With no data, the word value is 0 and the validity stays the raw -1.
            ExternalParameter param = new ExternalParameter(node.SDATagID, value, validity);

            return param;
        }

        private ExternalParameter CreateExternalDiagRecomParam(SDANode node, DataRegister reg)
        {
            ValidityDataTypes validity = (ValidityDataTypes)(-1);
            if (reg.Data != null)
            {
                validity = reg.Data.State;
            }
            
            // The bit is computed only for valid data; otherwise 0 is sent, together with the
            // register's own validity.
            byte value = 0;
            if (reg.Data != null && reg.Data.State.ValidityIsValid())
            {
                value = GetBitValue(reg);
            }
            ExternalParameter param = new ExternalParameter(node.SDATagID, value, validity);

            return param;
        }

		/// <summary>
		/// Values in [0, 0.99) give 0 and every other value gives 1, negatives included. For
		/// example, 0.98 gives 0, while 0.99 and -0.5 give 1.
		/// </summary>
		protected static byte GetBitValue(DataRegister reg)
		{
			if (reg.Data == null)
			{
				return 0;
			}
			float value = Convert.ToSingle(reg.Data.Data);
			if (value >= 0 && value < LOGIC_ONE_FLOAT_MIN_VALUE)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Virtual so the subclass can clone its extra fields; Clone delegates here.
		/// </summary>
		protected virtual object CreateClone()
		{
			DPEOutputSDABlock block = new DPEOutputSDABlock(m_LogWriter, m_TerminateEvent, m_LogSrvConnector)
			           	{
			           		Dpe = Dpe,
			           		SDATags = SDATags
			           	};

			return block;
		}
		#region ICloneable Members

		public object Clone()
		{
			return CreateClone();
		}

		#endregion
	}
 
	#endregion

	#region Output Diagnostic Server Block
	internal class DPEOutputDiagSrvBlock : DPEOutputSDABlock
    {
		/// <summary>
		/// Remembers the last write outcome, so success and error messages are logged only when the
		/// outcome changes.
		/// </summary>
		private enum WriteStatus : byte
		{
			Undefined = 0,
			Success = 1,
			Error = 2
		};

		private readonly DiagSrvInterface.IDiagnosticServerWriteParams2 m_DiagSrvWriter;
		private readonly String m_DiagSrvWriteSuccess;
		private readonly String m_DiagSrvWriteErrorFormat;

		private readonly string m_MethodicName;

		private WriteStatus m_WriteStatus;

		/// <summary>
		/// -1 means no stationary-mode register; node IDs are compared against it in both loops of
		/// Execute.
		/// </summary>
		private Int32 m_StationaryModeRegNum;
		private bool m_StationaryMode;

		public DPEOutputDiagSrvBlock(DiagSrvInterface.IDiagnosticServerWriteParams2 diagSrvWriter, LogWriter logWriter, 
            String diagSrvWriteSuccess, String diagSrvWriteErrorFormat, string methodicName, 
            System.Threading.EventWaitHandle terminateEvent, Sdko2FacadeAdapter.LogSrvConnector logSrvConnector)
            : base(logWriter, terminateEvent, logSrvConnector)
        {
            m_DiagSrvWriter = diagSrvWriter;
            m_DiagSrvWriteSuccess = diagSrvWriteSuccess;
            m_DiagSrvWriteErrorFormat = diagSrvWriteErrorFormat;
			m_WriteStatus = WriteStatus.Undefined;
			
			m_StationaryModeRegNum = -1;
			m_StationaryMode = false;

			m_MethodicName = methodicName;
        }

		public Int32 StationaryModeRegNum 
		{
			get { return m_StationaryModeRegNum; } 
			set { m_StationaryModeRegNum = value; } 
		}

		/// <summary>
		/// Left empty, so no converters are loaded; this block's Execute never converts regime
		/// values to words.
		/// </summary>
		protected override void OnConnect()
		{
		}

		/// <summary>
		/// Overrides Execute itself rather than OnExecute, so the activation check and the null-tag
		/// check are done here.
		/// </summary>
		public override void Execute()
		{
			m_Logger.DebugFormat("Execute()[{0}], Tag={1}", ID, Tag);
			if (!m_Activated)
			{
				m_Logger.ErrorFormat("Execute()[{0}], Tag={1}: block not initialized", ID, Tag);
				return;
			}

			if (SDATags == null)
			{
				return;
			}

			List<InParameterBase> outParams = new List<InParameterBase>();

			// Each SDATags entry is cast to DiagSrvNode by the foreach; an entry of another type
			// throws InvalidCastException.
			foreach (DiagSrvNode node in SDATags)
			{
				DataRegister reg = Dpe.GetRegister(node.NodeID);

				ValidityDataTypes validity = ValidityDataTypes.ValidityDataTypeAbsent;
				if (reg.Data != null)
				{
					validity = reg.Data.State;
				}

				if (validity != ValidityDataTypes.ValidityDataTypeAbsent && reg.Data != null && node.NodeID == m_StationaryModeRegNum)
				{
					// Stationary mode is on only when the state is Good and the value equals 1;
					// any other value, or any other validity, turns it off.
					bool stationaryModeNewValue = (reg.Data.State == ValidityDataTypes.ValidityDataTypeGood && (uint)reg.Data.Data == 1);
					CheckStationaryMode(stationaryModeNewValue);
					// Only the first matching node is used.
					break;
				}
			}
			foreach (DiagSrvNode node in SDATags)
			{
				DataRegister reg = Dpe.GetRegister(node.NodeID);
				
				ValidityDataTypes validity = ValidityDataTypes.ValidityDataTypeAbsent;
				if (reg.Data != null)
				{
					validity = reg.Data.State;
				}

				// The stationary-mode register is excluded here, so it is never sent as a regime
				// parameter.
				if (validity != ValidityDataTypes.ValidityDataTypeAbsent && reg.Data != null &&
					node.NodeID != m_StationaryModeRegNum)
				{
					if (m_RegimeParamTags.Contains(node.SDATagID))
					{
						if (reg.Data.State.ValidityIsValid())
						{
							RegimeInParameter param = new RegimeInParameter();

							param.Tag = node.SDATag;
							param.EventStatus = EventStatuses.Passive;
							// Negative IDs mean no linked register. The alarm is checked after the
							// warning, so an active alarm overrides an active warning.
							if (node.WarnID >= 0)
							{
								DataRegister warnReg = Dpe.GetRegister(node.WarnID);
								if (warnReg.Data != null && warnReg.Data.State.ValidityIsValid())
								{
									byte warnBitVal = GetBitValue(warnReg);
									if (warnBitVal != 0)
									{
										param.EventStatus = EventStatuses.HighWarning;
									}
								}
							}
							if (node.AlaramID >= 0)
							{
								DataRegister alarmReg = Dpe.GetRegister(node.AlaramID);

								if (alarmReg.Data != null && alarmReg.Data.State.ValidityIsValid())
								{
									byte alarmBitVal = GetBitValue(alarmReg);
									if (alarmBitVal != 0)
									{
										param.EventStatus = EventStatuses.HighAlarm;
									}
								}
							}

							param.Value = Convert.ToSingle(reg.Data.Data);
							// Registers with invalid data are skipped, so every parameter sent
							// carries validity 1.
							param.Validity = 1;
							outParams.Add(param);
						}
					}
				}
			}
			if(outParams.Count > 0)
			{
				try
				{
					m_DiagSrvWriter.WriteData(CompanyID, PlantID, ShopID, MachineID, outParams, Dpe.CalculationEndTime);
				}
				catch (Exception ex)
				{
					// Repeated failures log one warning until the next success. For example, the
					// outcomes error, error, success produce one warning and one success message.
					if(m_WriteStatus != WriteStatus.Error)
					{
						m_LogWriter.WriteWarningMessage(string.Format(m_DiagSrvWriteErrorFormat, ShopID, MachineID, 
                            m_MethodicName, ex.Message, ex.StackTrace));
						m_WriteStatus = WriteStatus.Error;
					}
					// Returning here keeps the status at Error, so the success message appears on
					// the next successful write.
					return;
				}
				if(m_WriteStatus != WriteStatus.Success)
				{
					m_LogWriter.WriteSuccessMessage(string.Format(m_DiagSrvWriteSuccess, ShopID, MachineID, 
                        m_MethodicName, "WriteData"));
					m_WriteStatus = WriteStatus.Success;
				}
			}
		}

		/// <summary>
		/// The stationary register number is copied; m_StationaryMode and m_WriteStatus start fresh
		/// in the clone.
		/// </summary>
		protected override object CreateClone()
		{
			DPEOutputDiagSrvBlock block = new DPEOutputDiagSrvBlock(m_DiagSrvWriter, m_LogWriter, 
                m_DiagSrvWriteSuccess, m_DiagSrvWriteErrorFormat, m_MethodicName, 
                m_TerminateEvent, m_LogSrvConnector)
			{
				m_StationaryModeRegNum = m_StationaryModeRegNum,
				Dpe = Dpe, 
				SDATags = SDATags
			};
            
            return block;
        }

		/// <summary>
		/// The server is called only when the mode changes.
		/// </summary>
		private void CheckStationaryMode(bool stationaryModeNewValue)
		{
			if(m_StationaryMode == stationaryModeNewValue)
			{
				return;
			}

			// The new mode is stored before the call, so a failed Begin or End call is not
			// repeated on later runs while the value stays the same.
			m_StationaryMode = stationaryModeNewValue;

			if(stationaryModeNewValue)
			{
				try
				{
					m_DiagSrvWriter.BeginStationaryMode(CompanyID, PlantID, ShopID, MachineID, this.Dpe.CalculationEndTime);
				}
				catch (Exception ex)
				{
					m_LogWriter.WriteWarningMessage(string.Format(m_DiagSrvWriteErrorFormat, ShopID, MachineID, 
                        m_MethodicName, ex.Message, ex.StackTrace));
					return;
				}
				m_LogWriter.WriteSuccessMessage(string.Format(m_DiagSrvWriteSuccess, ShopID, MachineID, 
                    m_MethodicName, "BeginStationaryMode"));
			}
			else
			{
				try
				{
					m_DiagSrvWriter.EndStationaryMode(CompanyID, PlantID, ShopID, MachineID, this.Dpe.CalculationEndTime);
				}
				catch (Exception ex)
				{
					m_LogWriter.WriteWarningMessage(string.Format(m_DiagSrvWriteErrorFormat, ShopID, MachineID, 
                        m_MethodicName, ex.Message, ex.StackTrace));
					return;
				}
				m_LogWriter.WriteSuccessMessage(string.Format(m_DiagSrvWriteSuccess, ShopID, MachineID, 
                    m_MethodicName, "EndStationaryMode"));
			}
		}
    }
	#endregion
}
