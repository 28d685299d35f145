/*
 * Gives file-based blocks a shared lifecycle. Init turns each FileNode into a DataRegister fetched
 * from Dpe and stores it in m_DataRegisters, the state that derived classes read and write in
 * OnExecute. Activate fails before Init, and Execute does nothing until Activate has succeeded.
 * Derived classes do their own work in the OnActivate, OnExecute and OnDeActivate hooks. DeInit
 * empties the register map so that Init can run again.
 */
using Zenledor.DomainObjects;

namespace Zenledor.DPE_IO_Block
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using DPE_Common;
	using log4net;

    public abstract class DPEIOFileBlockBase : IOBlockBase
    {

        #region Конструкторы

        /// <summary>
        /// The type passed in only picks the log4net logger name. Both flags start false, so
        /// Activate and Execute refuse to work until Init has run.
        /// </summary>
        protected DPEIOFileBlockBase(Type typeBlock)
        {
            m_Logger = LogManager.GetLogger(typeBlock);
            m_Initialized = false;
            m_Activated = false;
            m_FileName = String.Empty;
            m_Registers = new List<FileNode>();
            m_DataRegisters = new Dictionary<int, DataRegister>();
        }

        #endregion


        protected readonly log4net.ILog m_Logger;
        #region Члены

        /// <summary>
        /// Признак, что блок инициализировался
        /// </summary>
        private bool m_Initialized;
        private bool m_Activated;

        /// <summary>
        /// Имя файла
        /// </summary>
        protected String m_FileName;

        /// <summary>
        /// Соответствия регистров
        /// </summary>
        protected List<FileNode> m_Registers;

        /// <summary>
        /// Список регистров
        /// </summary>
        protected Dictionary<int, DataRegister> m_DataRegisters;

        #endregion

        /// <summary>
        /// File Parameters
        /// </summary>
        public String FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public List<FileNode> Registers
        {
            get { return m_Registers; }
            set { m_Registers = value; }
        }

        #region Явная реализация методов интерфейса IBlock

        /// <summary>
        /// Resolves each node in order, and the first failure aborts the rest of the loop.
        /// </summary>
        public override bool Init()
        {
            m_Logger.InfoFormat("Init()[{0}], Tag={1}", this.ID, this.Tag);
            m_Initialized = true;

            foreach (FileNode node in m_Registers)
            {
                try
                {
                    DataRegister tempDataRegister = this.Dpe.GetRegister(node.NodeID);
                    // Each register starts as NaN with an error validity state, so consumers see
                    // no valid value until a derived OnExecute writes one.
                    tempDataRegister.Data = new DataNodeDouble();
                    tempDataRegister.Data.Data = Double.NaN;
                    tempDataRegister.Data.State =
                        ValidityDataTypes.ValidityDataTypeError;
                    // Registers are keyed by the ID of the returned DataRegister. If two nodes
                    // resolve to the same register, or Init runs twice without DeInit, Add throws,
                    // and the catch below wraps that.
                    m_DataRegisters.Add(tempDataRegister.ID, tempDataRegister);
                }
                catch (Exception ex)
                {
                    // Any failure for one node, a duplicate key included, becomes an
                    // ArgumentException carrying the failing NodeID and the inner exception text.
                    // Registers added before it stay in m_DataRegisters.
                    throw new ArgumentException(
                        string.Format("Ошибка при получении регистра из службы параметрической диагностики. num_register = {0}; ex = {1}", node.NodeID, ex));
                }
            }

            m_Logger.InfoFormat("Init()[{0}], Tag={1}, Initilized = {2}", this.ID, this.Tag, m_Initialized);
            return m_Initialized;
        }

        public override bool Activate()
        {
            m_Logger.InfoFormat("Activate()[{0}], Tag={1}", this.ID, this.Tag);
            if (!m_Initialized)
            {
                m_Logger.ErrorFormat("Activate()[{0}], Tag={1}: block not initialized", this.ID, this.Tag);
                // Without Init this returns the false flag and never calls OnActivate.
                return m_Initialized;
            }

            // The hook's result becomes the activation flag, so a derived OnActivate that returns
            // false keeps Execute from ever calling OnExecute.
            m_Activated = OnActivate();
            return m_Activated;
        }

        public override void Execute()
        {
            m_Logger.DebugFormat("Execute()[{0}], Tag={1}", this.ID, this.Tag);
            if (!m_Activated)
            {
                m_Logger.ErrorFormat("Execute()[{0}], Tag={1}: block not initialized", this.ID, this.Tag);
                return;
            }

            OnExecute();
        }

        public override void DeActivate()
        {
            // The flag is cleared before the hook runs, so Execute stops calling OnExecute even if
            // OnDeActivate throws.
            m_Activated = false;

            OnDeActivate();

            m_Logger.InfoFormat("DeActivate()[{0}], Tag={1}", this.ID, this.Tag);            
        }

        /// <summary>
        /// Clears only the initialization flag and the register map. It does not call DeActivate or
        /// reset the activation flag.
        /// </summary>
        public override void DeInit()
        {
            m_Initialized = false;
            m_DataRegisters.Clear();

            m_Logger.InfoFormat("DeInit()[{0}], Tag={1}", this.ID, this.Tag);
        }

        /// <summary>
        /// Default hooks: activation always succeeds, and execution and deactivation do nothing.
        /// </summary>
        protected virtual bool OnActivate()
        {
            return true;
        }
        protected virtual void OnExecute()
        {
        }
        protected virtual void OnDeActivate()
        {
        }

        /// <summary>
        /// The iterator is lazy, so it walks m_Registers as the list is at enumeration time.
        /// Changing the list while it is being enumerated makes List throw.
        /// </summary>
        public override IEnumerable<NodeBase> GetIONodes()
        {
            foreach (var node in m_Registers)
            {
                yield return node;
            }
        }
        #endregion
    }
}
