using System;
using System.Threading;
using CPE_Lib;
using Zenledor.DomainObjects;
using Zenledor.DPE_Common;

namespace Zenledor.DPEngineService
{
    /// <summary>
    /// Processing block that runs a methodic. Each cycle it fills the methodic's Slice from the
    /// input registers (input i is register InputRegisters[i]), executes the methodic and writes
    /// every output back to its register. An output that the methodic did not set this cycle keeps
    /// the status NotFlowUp and goes to its register as Absent, which the output blocks skip.
    /// </summary>
    public class MethodicBlock : Block
    {
        // Register validities and the Slice statuses they stand for, pair by pair. Other
        // validities read as missed; other statuses are written as Nodata.
        private static readonly ValidityDataTypes[] s_Validities =
        {
            ValidityDataTypes.ValidityDataTypeGood, ValidityDataTypes.ValidityDataTypeDoubtful,
            ValidityDataTypes.ValidityDataTypeError, ValidityDataTypes.ValidityDataTypeAbsent
        };
        private static readonly CPE_ValidityDataTypes[] s_Statuses =
        {
            CPE_ValidityDataTypes.Valid, CPE_ValidityDataTypes.Questionable,
            CPE_ValidityDataTypes.bad, CPE_ValidityDataTypes.NotFlowUp
        };

        private readonly CPE_Methodic m_Methodic;
        private readonly int[] m_InputRegisters;
        private readonly int[] m_OutputRegisters;
        private readonly Slice m_Slice;
        private int m_Cycles;

        public MethodicBlock(CPE_Methodic methodic, int[] inputRegisters, int[] outputRegisters)
        {
            m_Methodic = methodic;
            m_InputRegisters = inputRegisters;
            m_OutputRegisters = outputRegisters;
            m_Slice = new Slice(inputRegisters.Length, outputRegisters.Length);
        }

        /// <summary>
        /// Number of cycles run so far.
        /// </summary>
        public int Cycles
        {
            get { return m_Cycles; }
        }

        public override bool Init()
        {
            m_Methodic.Init(m_Slice);
            return true;
        }

        public override void Execute()
        {
            m_Slice.Timestamp = DateTime.Now;
            for (int i = 0; i < m_InputRegisters.Length; i++)
            {
                DataNode node = Dpe.GetRegister(m_InputRegisters[i]).Data;
                m_Slice.InputData[i] = node == null ? double.NaN : node.Data;
                m_Slice.InputStatus[i] = node == null ? CPE_ValidityDataTypes.NotFlowUp : ToStatus(node.State);
            }
            for (int i = 0; i < m_OutputRegisters.Length; i++)
            {
                m_Slice.OutputStatus[i] = CPE_ValidityDataTypes.NotFlowUp;
            }

            m_Methodic.Execute();

            for (int i = 0; i < m_OutputRegisters.Length; i++)
            {
                Dpe.GetRegister(m_OutputRegisters[i]).Data = DataNodeDouble.CreateDataNodeDouble(m_OutputRegisters[i],
                    m_Slice.OutputData[i], ToValidity(m_Slice.OutputStatus[i]), m_Slice.Timestamp);
            }
            Interlocked.Increment(ref m_Cycles);
        }

        public override void DeInit()
        {
            m_Methodic.DeInit();
        }

        private static CPE_ValidityDataTypes ToStatus(ValidityDataTypes validity)
        {
            int i = Array.IndexOf(s_Validities, validity);
            return i < 0 ? CPE_ValidityDataTypes.missed : s_Statuses[i];
        }

        private static ValidityDataTypes ToValidity(CPE_ValidityDataTypes status)
        {
            int i = Array.IndexOf(s_Statuses, status);
            return i < 0 ? ValidityDataTypes.ValidityDataTypeNodata : s_Validities[i];
        }
    }
}
