/*
 * Runs a list of cluster nodes over each data slice, one node per entry of the configuration's
 * node list, with each node addressed by its index into the parallel slot lists of the
 * configuration. Config builds the nodes and must run before Process. For each node, Process first
 * feeds the node the current input slots, then writes the node's state into the slice. It next
 * copies either the cluster mean or the nominal inputs into the node's OutX slots, and finally
 * asks the node to predict OutY from those slots. Every slice location is an int pair of row and
 * column into Slice.Data and Slice.DataStatus.
 */
using System.Collections.Generic;
using CPE_Lib;

namespace CPE_CommonBlocks
{
    public class CPE_ClusterProcessor_01 : SliceProcessing
    {
        public CPE_ClusterProcessor_01_cfg cfg;

        public List<MyNode> Node;

        public CPE_ClusterProcessor_01()
        {
            this.Node = new List<MyNode>();
        }

        public void Config(CPE_ClusterProcessor_01_cfg cfg_x, CPE_DataBlobAccess data_access)
        {
            this.cfg = cfg_x;
            // Nodes are appended and then addressed by the loop index, so the list is expected to
            // be empty on entry; the boxed index becomes the node ID that MyNode uses to name its
            // storage streams.
            for (int i = 0; i < cfg.NodeCfg.Count; i++)
            {
                this.Node.Add(new MyNode());
                object NodeID = i;
                this.Node[i].Config(cfg.NodeCfg[i], data_access, cfg.NameMethodic, NodeID);
                // Without the polynomial warm-up, the three state lists get one -999 placeholder
                // per OutX slot. StatusUpdate can then write lists of the right length before any
                // cluster has been found.
                if (!this.Node[i].cfg.InitialFromPolynom)
                {
                    this.Node[i].ClsStateMean.Clear();
                    this.Node[i].clsStateXpredict_exe.Clear();
                    this.Node[i].ClsStateYpredict_exe.Clear();
                    
                    for (int j = 0;  j< cfg.OutX[i].Count;j++)
                    {
                        this.Node[i].ClsStateMean.Add(-999);
                        this.Node[i].clsStateXpredict_exe.Add(-999);
                        this.Node[i].ClsStateYpredict_exe.Add(-999);
                    }
                }
            }
        }

        /// <summary>
        /// Обновление статуса сдвига данных ноды при их игнорировании
        /// 1)Средний эталонный сигнал clsstatemean  
        /// 2)Ошибка до эталонного clserr
        /// 3)Флаг что кластер определился
        /// 4)Время последнего найденного кластера
        /// </summary>
        /// <param name="input"></param>
        /// <param name="NodeId"></param>
        private void StatusUpdate(Slice input, int NodeId)
        {
            //Средний эталон
            SaveListDblToSlice(input, Node[NodeId].ClsStateMean, cfg.OutXclsmean[NodeId], CPE_ValidityDataTypes.Initial);
            // The input seen by the last Exe and the prediction made for it go to the node's "Exe
            // error" slots, so the slice carries both sides of the error that Err measures.
            SaveListDblToSlice(input, Node[NodeId].clsStateXpredict_exe, cfg.InpX_Exe_Err[NodeId], CPE_ValidityDataTypes.Initial);
            SaveListDblToSlice(input, Node[NodeId].ClsStateYpredict_exe, cfg.OutY_Exe_Err[NodeId], CPE_ValidityDataTypes.Initial);
            SaveDblToSlice(input, Node[NodeId].Err, cfg.OutNameY_clsPredictErr[NodeId], CPE_ValidityDataTypes.Initial);
            SaveDblToSlice(input, Node[NodeId].ErrCount, cfg.OutNameY_clsPredictErrCount[NodeId], CPE_ValidityDataTypes.Initial);

            // The time of the newest cluster is written as an OLE Automation date, which is the
            // same encoding MyNode uses for cluster times.
            SaveDblToSlice(input, Node[NodeId].time_output_last.ToOADate(), cfg.OutNameT_clsPredict[NodeId], CPE_ValidityDataTypes.Initial);
        }
        
        /// <summary>
        /// Методы перенасыщения данными для выхода из Process()
        /// </summary>
        

        public void SaveDblToSlice(Slice input,double variable, int[] pos_name, CPE_ValidityDataTypes status)
        {
            // pos_name[0] selects the row and pos_name[1] the column, in both the value table and
            // the status table.
            int index1 = pos_name[0];
            int index2 = pos_name[1];

            input.Data[index1][index2] = variable;
            input.DataStatus[index1][index2] = status;
        }
        public void SaveListDblToSlice(Slice input, List<double> variable, List<int[]> pos_name, CPE_ValidityDataTypes status)
        {
            // The loop count comes from the values, so pos_name must hold at least as many
            // locations as there are values.
            for (int j = 0; j < variable.Count; j++)
            {
                SaveDblToSlice(input, variable[j], pos_name[j], status);
            }
        }

        public void SaveListNameToSlice(Slice input, List<int[]> inp_name,List<int[]> out_name)
        {
            for (int i = 0; i < inp_name.Count; i++)
            {

                int index1 = inp_name[i][0];
                int index2 = inp_name[i][1];

                int index1_out = out_name[i][0];
                int index2_out = out_name[i][1];
                
                // Both value and status are copied, so a source slot that is not valid stays not
                // valid at the destination, and the node's Calc will then refuse it.
                input.Data[index1_out][index2_out] = input.Data[index1][index2];
                input.DataStatus[index1_out][index2_out] = input.DataStatus[index1][index2];
            }
        }

        public override bool Process(Slice input)
        {
            for (int i = 0; i < Node.Count; i++)
            {
                //Node.Exe выполняется всегда
                this.Node[i].Exe(input, cfg.InpX[i], cfg.InpY[i]);
                // StatusUpdate must come before the copy below, because it is what fills the
                // OutXclsmean slots that PredictFromMean reads from.
                StatusUpdate(input, i);
                if(Node[i].cfg.PredictFromMean)
                {
                    SaveListNameToSlice(input, cfg.OutXclsmean[i],cfg.OutX[i]);
                }
                else
                {
                    SaveListNameToSlice(input, cfg.InpX_Nom[i], cfg.OutX[i]);
                }

                // Calc reads the OutX slots just filled and writes the prediction to OutY, or -999
                // values with status Valid_and_Simulated when it cannot predict.
                this.Node[i].Calc(input, cfg.OutX[i], cfg.OutY[i]);
                

            }

            // Node failures are reported through the slot values and statuses, so Process returns
            // true in every case.
            return true;
        }



    }
}
