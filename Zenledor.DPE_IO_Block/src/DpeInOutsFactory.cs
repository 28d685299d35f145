/*
 * Builds input and output blocks from XML configuration nodes, each carrying a TypeOfBlock
 * attribute and Registers/Register children. Each input node becomes its own block. Output nodes
 * are merged: SCADA-type registers go into one SCADA output block and diagnostic-server registers
 * into one diagnostic output block, and each block is returned only if it got at least one tag.
 * SCADA_DiagSrv appears in both type arrays, so its registers feed both output blocks.
 * CloneIOBlocks copies existing blocks for another set of topology IDs.
 */
namespace Zenledor.DPE_IO_Block
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml;
    using Sdko2FacadeAdapter;
    using DiagSrvInterface;

    public static class DpeInOutsFactory
    {
        /// <summary>
        /// Output types whose registers go into the SCADA output block.
        /// </summary>
        private readonly static OutputBlockTypes[] s_SCADABlockTypes = new []
                                                                       {
                                                                           OutputBlockTypes.SCADA,
                                                                           OutputBlockTypes.SCADA_DiagSrv
                                                                       };

        /// <summary>
        /// Output types whose registers go into the diagnostic output block and which require a
        /// diagnostic server writer.
        /// </summary>
        private readonly static OutputBlockTypes[] s_DiagSrvBlockTypes = new []
                                                                       {
                                                                           OutputBlockTypes.DiagSrv,
                                                                           OutputBlockTypes.SCADA_DiagSrv
                                                                       };

        private enum InputBlockTypes
        {
            SCADA,
            FileParamGas,
        }
        private enum OutputBlockTypes
        {
            SCADA,
            DiagSrv,
            SCADA_DiagSrv,
        }

        /// <summary>
        /// Every block must implement ICloneable, or the cast throws InvalidCastException. Each
        /// clone then receives the given topology IDs, which for a file input block also selects
        /// its file. An empty collection yields an empty list.
        /// </summary>
        public static List<IOBlockBase> CloneIOBlocks(ICollection<IOBlockBase> blocks, uint companyID, uint plantID, uint shopID, uint machineID)
        {
            var blocksClone = new List<IOBlockBase>(blocks.Count);

            foreach (IOBlockBase blockBase in blocks)
            {
                IOBlockBase itemClone;            

                    itemClone = (IOBlockBase) ((ICloneable)blockBase).Clone();
                    itemClone.SetSTopologyIDs(companyID, plantID, shopID, machineID);

                blocksClone.Add(itemClone);
            }

            return blocksClone;
        }

        public static ICollection<IOBlockBase> CreateInputBlocks(XmlNodeList config, EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
        {
            var inputBlocks = new List<IOBlockBase>(config.Count);

            foreach (XmlNode configNode in config)
            {
                XmlAttribute typeBlock = configNode.Attributes["TypeOfBlock"];
                if (typeBlock == null)
                {
                    throw new ArgumentException("Во входном блоке отсутствует атрибут TypeOfBlock");
                }
                // Enum.Parse ignores case, so "scada" selects SCADA, and it throws
                // ArgumentException for unknown names. A numeric string such as "7" parses to an
                // undefined value and reaches the default branch.
                switch ((InputBlockTypes)Enum.Parse(typeof(InputBlockTypes), typeBlock.InnerText, true))
                {
                    case InputBlockTypes.SCADA:
                        inputBlocks.Add(CreateSCADAInputBlock(configNode, terminateEvent, logSrvConnector));
                        break;
                    case InputBlockTypes.FileParamGas:
                        inputBlocks.Add(CreateFileParamGasBlock(configNode));
                        break;
                    default:
                        throw new ArgumentException(string.Format("Задан неверный тип входного блока {0}", typeBlock.InnerText));
                }
            }

            return inputBlocks;
        }

        public static ICollection<IOBlockBase> CreateOutputBlocks(IDiagnosticServerWriteParams2 diagSrvWriter, LogWriter logWriter, string diagSrvWriteSuccess, 
            string diagSrvWriteErrorFormat, XmlNodeList config, string methodicName, EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
        {
            var outputBlocks = new List<IOBlockBase>(config.Count);

            // Unlike input types, output type names are compared exactly, so letter case matters
            // here.
            string[] blockTypes = Enum.GetNames(typeof(OutputBlockTypes));
            var diagSrvBlockTypes = new List<string>(GetOutputBlockTypeStrings(s_DiagSrvBlockTypes));
            // Every node is validated before any block is built, so one bad node rejects the whole
            // configuration. Any node of type DiagSrv or SCADA_DiagSrv requires a non-null
            // diagSrvWriter.
            foreach (XmlNode configNode in config)
            {
                XmlAttribute typeBlock = configNode.Attributes["TypeOfBlock"];
                if (typeBlock == null)
                {
                    throw new ArgumentException("Во входном блоке отсутствует атрибут TypeOfBlock");
                }
                if (Array.Exists(blockTypes, item => item == typeBlock.InnerText) == false)
                {
                    throw new ArgumentException(string.Format("Задан неверный тип входного блока {0}", typeBlock.InnerText));
                }
                if (diagSrvBlockTypes.Contains(typeBlock.InnerText) && diagSrvWriter == null)
                {
                    throw new ArgumentException("Не задана конфигурация диагностического сервера");
                }
            }

            // Example: a SCADA node with 2 registers and a DiagSrv node with 3 give a SCADA block
            // with 2 tags and a diagnostic block with 3, plus any stationary-mode register.
            DPEOutputSDABlock sdaOutputBlock = CreateSCADAOutputBlock(logWriter, config, terminateEvent,logSrvConnector);
            // Both blocks are always constructed, and an empty one is simply not returned.
            if (sdaOutputBlock.SDATags.Count > 0)
            {
                outputBlocks.Add(sdaOutputBlock);
            }

            DPEOutputDiagSrvBlock diagSrvOutputBlock = CreateDiagSrvOutputBlock(diagSrvWriter, logWriter, 
                diagSrvWriteSuccess, diagSrvWriteErrorFormat, config, methodicName, terminateEvent, logSrvConnector);
            if (diagSrvOutputBlock.SDATags.Count > 0)
            {
                outputBlocks.Add(diagSrvOutputBlock);
            }
            return outputBlocks;
        }

        /// <summary>
        /// Each Register needs Tag and Num attributes. A missing one throws NullReferenceException,
        /// and a non-numeric Num throws FormatException. Tags are appended, so calls for several
        /// nodes accumulate into one block.
        /// </summary>
        private static void FillBlock(DpeIOSdaBlockBase block, XmlNode xmlInput)
        {
            XmlNodeList nodes = xmlInput.SelectNodes("Registers/Register");
            foreach (XmlNode node in nodes)
            {
                var nodeSda = new SDANode(node.Attributes["Tag"].Value,
                                          Convert.ToInt32(node.Attributes["Num"].Value));
                block.SDATags.Add(nodeSda);
            }
        }

        private static IOBlockBase CreateSCADAInputBlock(XmlNode xmlInput, EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
        {
            var block = new DPEInputSDABlock(terminateEvent, logSrvConnector);

            FillBlock(block, xmlInput);

            return block;
        }

        private static DPEOutputSDABlock CreateSCADAOutputBlock(LogWriter logWriter, XmlNodeList config, 
            EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
        {
            var block = new DPEOutputSDABlock(logWriter, terminateEvent, logSrvConnector);

            var sdaOutputs = new List<string>(GetOutputBlockTypeStrings(s_SCADABlockTypes));

            foreach (XmlNode configNode in config)
            {
                XmlAttribute typeBlock = configNode.Attributes["TypeOfBlock"];
                // TypeOfBlock is known to exist here because CreateOutputBlocks checked every node
                // first.
                if (sdaOutputs.Contains(typeBlock.InnerText))
                {
                    FillBlock(block, configNode);
                }
            }
            return block;
        }

        /// <summary>
        /// Turns enum values into their names so they can be compared with the TypeOfBlock text.
        /// </summary>
        private static IEnumerable<string> GetOutputBlockTypeStrings(IEnumerable<OutputBlockTypes> blockTypes)
        {
            foreach (var blockType in blockTypes)
            {
                yield return blockType.ToString();
            }
        }

        /// <summary>
        /// A missing HiWarningNum or HiAlarmNum gives -1, while Tag and Num are required as in
        /// FillBlock.
        /// </summary>
        private static void AddDiagSrvOutputNode(XmlNode xmlRegister, DPEOutputDiagSrvBlock outputBlock)
        {
            int hiWarnID = -1;
            XmlAttribute hiWrn = xmlRegister.Attributes["HiWarningNum"];
            if (hiWrn != null)
            {
                hiWarnID = Convert.ToInt32(hiWrn.Value);
            }

            int hiAlarmID = -1;
            XmlAttribute hiAlrm = xmlRegister.Attributes["HiAlarmNum"];
            if (hiAlrm != null)
            {
                hiAlarmID = Convert.ToInt32(hiAlrm.Value);
            }

            var node = new DiagSrvNode(xmlRegister.Attributes["Tag"].Value, 
                Convert.ToInt32(xmlRegister.Attributes["Num"].Value), hiWarnID, hiAlarmID);
                
            outputBlock.SDATags.Add(node);
        }

        private static DPEOutputDiagSrvBlock CreateDiagSrvOutputBlock(IDiagnosticServerWriteParams2 diagSrvWriter, LogWriter logWriter, string 
            diagSrvWriteSuccess, string diagSrvWriteErrorFormat, XmlNodeList config, string 
            methodicName, EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
        {
            var outputBlock = new DPEOutputDiagSrvBlock(diagSrvWriter, logWriter, diagSrvWriteSuccess, 
                diagSrvWriteErrorFormat, methodicName, terminateEvent, logSrvConnector);
            var diagSrvOutputs = new List<string>(GetOutputBlockTypeStrings(s_DiagSrvBlockTypes));

            #region Повтор добавления регистра остановки в блоки ПД и ОДПС
            // The stationary-mode register number is read from the parent of the first
            // configuration node. A missing or unparsable attribute leaves StationaryModeRegNum as
            // the block was constructed with it.
            if (config.Count > 0)
            {
                // все блоки имеют один родительский узел
                XmlNode parentNode = config[0].ParentNode;
                XmlAttribute stationaryModeNum = parentNode.Attributes["StationaryModeNum"];
                if (stationaryModeNum != null)
                {
                    int regNum;
                    if (Int32.TryParse(stationaryModeNum.Value, out regNum))
                    {
                        outputBlock.StationaryModeRegNum = regNum;
                    }
                } 
            }
            #endregion

            foreach (XmlNode configNode in config)
            {             
                XmlNodeList registerNodes = configNode.SelectNodes("Registers/Register");
                foreach (XmlNode register in registerNodes)
                {
                    var num = Convert.ToInt32(register.Attributes["Num"].Value);
                    // A register whose Num equals the stationary-mode number is added whatever its
                    // node type, and in a DiagSrv or SCADA_DiagSrv node the loop below adds it a
                    // second time. Example: StationaryModeNum="10" with a SCADA node holding Num
                    // 10 makes the diagnostic block non-empty, so it is returned even with no
                    // DiagSrv nodes.
                    if (num == outputBlock.StationaryModeRegNum)
                    {
                        AddDiagSrvOutputNode(register, outputBlock);
                    }
                } 

                XmlAttribute typeBlock = configNode.Attributes["TypeOfBlock"];
                if (diagSrvOutputs.Contains(typeBlock.InnerText))
                {
                    foreach (XmlNode register in registerNodes)
                    {
                        AddDiagSrvOutputNode(register, outputBlock);
                    }
                }                
            }            

            return outputBlock;
        }

        /// <summary>
        /// Index becomes the node's position in the list of doubles read from the file, and Num
        /// becomes its register ID.
        /// </summary>
        private static IOBlockBase CreateFileParamGasBlock(XmlNode xmlInput)
        {
            var block = new DPEInputFileBlock();
            XmlNodeList nodes = xmlInput.SelectNodes("Registers/Register");
            foreach (XmlNode node in nodes)
            {
                var nodeFile = new FileNode(Convert.ToInt32(node.Attributes["Index"].Value),
                                            Convert.ToInt32(node.Attributes["Num"].Value));
                block.Registers.Add(nodeFile);
            }

            return block;
        }
    }
}
