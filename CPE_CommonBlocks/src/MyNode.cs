/*
 * Wraps one clustering processor node from the cluster library and keeps its running state for the
 * block that owns it. Config restores the node from two persisted streams and can warm it up with
 * configured polynomial data. Each Exe call feeds one record to the node, throttled by a
 * decimation counter. It then predicts the output for that same record and takes the largest
 * absolute deviation as the error. When the error stays above a threshold for more calls than
 * configured, ReConfig rebuilds the node and replays the most recent records from a bounded
 * history. Calc predicts outputs from the current cluster, and it refreshes the cluster mean
 * whenever a cluster with a newer time appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CPE_Lib;
using ClusterProcessorClassLibrary;

namespace CPE_CommonBlocks
{
    public class MyNode
    {
        public MyNode_cfg cfg { get; set; }
        public CProcessorNodeBase<CHistoryInputNode, CRTInputNode> Node { get; set; }

        /// <summary>
        /// Column means of the X part of the latest cluster; StatusUpdate in the owning block
        /// publishes this list.
        /// </summary>
        public List<double> ClsStateMean;
        /// <summary>
        /// X values of the last record given to Exe, together with the Y values predicted for them
        /// in the next field.
        /// </summary>
        public List<double> clsStateXpredict_exe;
        public List<double> ClsStateYpredict_exe;

        CPE_DataBlobAccess data_access;
        bool ClsStateExe;
        bool ClsStateCalc;
        bool ClsStateReconf;
        /// <summary>
        /// Counts Exe calls since the wrapped node last accepted a record.
        /// </summary>
        int node_decimation_count;
        public string NameMethodic { get; set; }
        /// <summary>
        /// Time of the newest cluster seen by Calc; it starts at DateTime.MinValue so that the
        /// first cluster found always counts as newer.
        /// </summary>
        public DateTime time_output_last;

        public int ErrCount { get; set; }
        /// <summary>
        /// Bounded window of recent records, oldest first, which ReConfig replays after rebuilding
        /// the node.
        /// </summary>
        public List<CRTInputNode> cluster_input_history_Reconfig{ get; set; }
        List<List<double>> ClsStateHist;
        /// <summary>
        /// History bound: the largest of the three record-count settings of the node configuration.
        /// </summary>
        long ClsStateHist_max;
        private object NodeID;
        private object batonCPE11 = new object();

        /// <summary>
        /// Largest absolute difference between predicted and actual Y for the last record, or -999
        /// when no prediction was possible.
        /// </summary>
        public double Err;

        public MyNode()
        {
            this.cfg = new MyNode_cfg();
            this.Node = new CProcessorNodeBase<CHistoryInputNode, CRTInputNode>();
            this.time_output_last = DateTime.MinValue;
            this.ClsStateMean = new List<double>();
            this.clsStateXpredict_exe = new List<double>();
            this.ClsStateYpredict_exe = new List<double>();
            this.ClsStateExe = false;
            this.ClsStateReconf = false;
            this.cluster_input_history_Reconfig = new List<CRTInputNode>();
        }
        /// <summary>
        /// Конфигурирование ноды; вызывается только один раз из Config_task
        /// </summary>
        /// <param name="cfg_x"></param>
        /// <param name="data_access_x"></param>
        /// <param name="name_methodic_x"></param>
        /// <param name="NodeIDx"></param>
        /// <returns></returns>
        public bool Config(MyNode_cfg cfg_x, CPE_DataBlobAccess data_access_x, string name_methodic_x, object NodeIDx)
        {
            bool res = false;
            
            this.cfg = cfg_x;
            this.data_access = data_access_x;
            this.NameMethodic = name_methodic_x;
            this.NodeID = NodeIDx;
            // The ID must be a boxed int, since it is unboxed here and becomes part of both stream
            // names.
            int NodeIndex = (int)NodeID;
            

            this.node_decimation_count = 0;
            this.ClsStateExe = false;
            this.ErrCount = 0;
            this.time_output_last = DateTime.MinValue;




            string blob_res_name_1 = String.Format("stream_ClusterProcess_{0}_{1}_1", name_methodic_x, NodeIndex);
            string blob_res_name_2 = String.Format("stream_ClusterProcess_{0}_{1}_2", name_methodic_x, NodeIndex);

            // The streams are opened for read and write and created if absent, so a node with no
            // saved state starts empty; they are closed right after the node has read them.
            Stream stream_cluster_result = data_access.GetStream(blob_res_name_1, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            Stream stream_cluster_input_history = data_access.GetStream(blob_res_name_2, FileMode.OpenOrCreate, FileAccess.ReadWrite);


            res = this.Node.Config(cfg.NodeCfg, stream_cluster_result, stream_cluster_input_history, NodeID);
            stream_cluster_result.Close();
            stream_cluster_input_history.Close();


            // The history bound is taken from the node configuration as read by Node.Config, so
            // this must come after that call.
            this.ClsStateHist_max = Math.Max(((CechaConfig)Node.cfg).MaxRecordsNumberForClusterization, ((CechaConfig)Node.cfg).RequiredRecordsNumberForInitialClusterization);
            this.ClsStateHist_max = Math.Max(this.ClsStateHist_max, ((CechaConfig)Node.cfg).RequiredRecordsNumberForClusterization);

            // Warm-up feeds each configured X/Y pair through Exe with timestamps offset by i+1
            // seconds from time_output_last. This is skipped while ReConfig is rebuilding the
            // node.
            if (cfg.InitialFromPolynom)
                if (!ClsStateReconf)
                    for(int i =0; i < cfg.DataInitialFromPolynomX.Count;i++)
                    {
                        List<double> x_local = new List<double>(cfg.DataInitialFromPolynomX[i]);
                        List<double> y_local = new List<double>(cfg.DataInitialFromPolynomY[i]);
                        Exe(time_output_last.AddSeconds(i + 1), cfg.DataInitialFromPolynomX[i], cfg.DataInitialFromPolynomY[i]);
                    }
                // This statement is outside the if, so the flag is cleared whether or not warm-up
                // ran.
                this.ClsStateReconf = false;

            return res;
        }

        /// <summary>
        /// Вызывается когда уже было выполнено хотя бы 1 Exe
        /// </summary>
        /// <returns></returns>
        public bool ReConfig()
        {
                bool res = false;
                this.Node.DeActivate();
                this.Node.DeInit();//разрыв io блоков
                // ErrCount is captured before Config resets it to zero; it is the number of recent
                // records that ReConfig will replay.
                int N = this.ErrCount;
                // Setting the flag before Config makes Config skip the polynomial warm-up; Config
                // clears the flag again, so it is set once more below.
                this.ClsStateReconf = true;
                this.Node = new CProcessorNodeBase<CHistoryInputNode, CRTInputNode>();
                res = Config(cfg, data_access, this.NameMethodic, this.NodeID);
                // With the flag set, the replayed records are not appended to the history a second
                // time.
                this.ClsStateReconf = true;


                for (int i = 1; i <= N; i++)//данные которые не попали в первый кластер
                {
                    // Replay starts from the newest record: with N = 3 and 10 stored records, j
                    // takes 9, 8 and then 7.
                    int j = (this.cluster_input_history_Reconfig.Count) - i;
                    Exe(DateTime.FromOADate(this.cluster_input_history_Reconfig[j].Tm), this.cluster_input_history_Reconfig[j].Input, this.cluster_input_history_Reconfig[j].Output);
                }
                    this.ClsStateReconf = false;
                return res;
        }


        /// <summary>
        /// Выполнение ноды; вызывается в Process_task
        /// </summary>
        /// <param name="time"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Exe(DateTime time, List<double> x, List<double> y)
        {
                this.ClsStateExe = false;
                CRTInputNode cluster_input = new CRTInputNode();
                COutput output = new COutput(1);
                ClusterCenter cluster_result = new ClusterCenter();
                node_decimation_count++;
                MadeClsInpFrmDbl(time, x, y, ref cluster_input);
                // With a configured count of 3, the first two calls only build the record and the
                // third passes it to the node. The counter resets only when the node accepts the
                // record, so after a failure every later call retries.
                if (node_decimation_count >= cfg.node_decimation_count_cfg)
                {
                    this.ClsStateExe = this.Node.Exe(cluster_input, ref cluster_result, ref output);
                    if (this.ClsStateExe)
                    {
                        this.node_decimation_count = 0;
                    }
                }
                // The error check runs on every call, including calls that the decimation skipped.
                StateClusterUpdate(cluster_input);
        }
        /// <summary>
        /// Выполнение ноды; вызывается в Process_task
        /// </summary>
        /// <param name="input"></param>
        /// <param name="inp_x_names"></param>
        /// <param name="inp_y_names"></param>
        public void Exe(Slice input, List<int[]> inp_x_names, List<int[]> inp_y_names)
        {
                this.ClsStateExe = false;
                CRTInputNode cluster_input = new CRTInputNode();
                COutput output = new COutput(1);
                ClusterCenter cluster_result = new ClusterCenter();
                List<double> in_x = new List<double>();
                List<double> in_y = new List<double>();

                // The && means Y is not read when an X slot is not valid; in either case the
                // record is dropped without notice.
                if (MadeListDblFrmNames(input, inp_x_names, ref in_x) && MadeListDblFrmNames(input, inp_y_names, ref in_y))
                {
                    this.Exe(input.Timestamp, in_x, in_y);
                }
        }







        /// <summary>
        /// Делает CRTInputNode из пришедших данных
        /// </summary>
        /// <param name="time"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="cluster_input"></param>
        void MadeClsInpFrmDbl(DateTime time, List<double> x, List<double> y, ref CRTInputNode cluster_input)
        {
            cluster_input.Tm = time.ToOADate();
            cluster_input.Input = new List<double>(x);
            cluster_input.Output = new List<double>(y);
        }





        /// <summary>
        /// Вычисление выхода ноды; вызывается в Process_task
        /// </summary>
        /// <param name="input"></param>
        /// <param name="inp_x_names"></param>
        /// <param name="out_slice_names"></param>
        public void Calc(Slice input, List<int[]> inp_x_names, List<int[]> out_slice_names)
        {
            this.ClsStateCalc = false;
            CRTInputNode cluster_input = new CRTInputNode();
            COutput output = new COutput(1);
            ClusterCenter cluster_result = new ClusterCenter();
            List<double> in_x = new List<double>();
            List<double> out_y = new List<double>();
            // A failed read skips the prediction entirely, and the else branch below then writes
            // -999 to every output slot.
            ClsStateCalc = MadeListDblFrmNames(input, inp_x_names, ref in_x);
            if (ClsStateCalc)
                this.Calc(input.Timestamp, ref in_x, ref out_y);
            CPE_ValidityDataTypes status;
            if (this.ClsStateCalc)
            {
                status = CPE_ValidityDataTypes.Initial;
            }
            else
            {
                out_y.Clear();
                status = CPE_ValidityDataTypes.Valid_and_Simulated;
                for (int i = 0; i < out_slice_names.Count; i++)
                    out_y.Add(-999);
            }
            // The number of values written comes from out_y, so on success it is the length of the
            // node's output, not the number of names.
            this.SaveListDoubleSliceByName(input, out_y, out_slice_names, status);
        }


        /// <summary>
        /// Вычисление выхода ноды; вызывается в Process_task
        /// </summary>
        /// <param name="time"></param>
        /// <param name="in_data"></param>
        /// <param name="out_data"></param>
        public void Calc(DateTime time, ref List<double> in_data, ref List<double> out_data)
        {
            this.ClsStateCalc = false;
            CRTInputNode cluster_input = new CRTInputNode();
            COutput output = new COutput(1);
            ClusterCenter cluster_result = new ClusterCenter();
            List<double> in_y = new List<double>();

            // Y is left empty because only X is needed to pick a cluster and predict.
            MadeClsInpFrmDbl(time, in_data, in_y, ref cluster_input);
            this.ClsStateCalc = this.Node.Calc(cluster_input, ref cluster_result, ref output);
            //Сохраняем средний эталонный сигнал (ну.. половину) и обновляем время последнего кластера
            if (this.ClsStateCalc)
            {
                // Success from the node still counts as failure when it returns no cluster time or
                // no output.
                if (cluster_result.tC.Count != 0 && output.output != null)
                {
                    List<List<double>> xC = new List<List<double>>(cluster_result.xC);
                    DateTime nowC = DateTime.FromOADate(cluster_result.tC[0]);
                    if (this.time_output_last < nowC)
                    {
                        this.time_output_last = nowC;
                        this.ClsStateMean.Clear();

                        // Column-wise mean over the cluster's X rows: xC = [[1,4],[3,6]] gives
                        // ClsStateMean = [2,5].
                        for (int i = 0; i < xC[0].Count; i++)
                        {
                            double sum = 0;
                            for (int j = 0; j < xC.Count; j++)
                            {
                                sum += xC[j][i];
                            }
                            sum /= xC.Count;
                            this.ClsStateMean.Add(sum);
                        }
                        // A newer cluster counts as a fresh model, so the error streak and error
                        // value start over.
                        this.ErrCount = 0;
                        this.Err = 0;
                    }



                    // out_data is replaced with a new list rather than filled in place, so the
                    // caller's variable refers to a new object.
                    out_data = new List<double>(output.output[0]);
                }
                else
                    this.ClsStateCalc = false;
            }
        }
        private void SaveListDoubleSliceByName(Slice input, List<double> data, List<int[]> name, CPE_ValidityDataTypes status)
        {
            for(int i =0; i<data.Count;i++)
            {
                int d1 = name[i][0];
                int d2 = name[i][1];
                input.Data[d1][d2]=data[i];
                input.DataStatus[d1][d2] = status;
            }
        }

        private void StateClusterUpdate(CRTInputNode cls_inp_free)
        {
            CRTInputNode cls_inp = new CRTInputNode();
            cls_inp.Tm = cls_inp_free.Tm;
            cls_inp.Input = new List<double>(cls_inp_free.Input);
            cls_inp.Output = new List<double>(cls_inp_free.Output);
            DateTime now = DateTime.FromOADate(cls_inp.Tm);
            // The record is copied first, so later changes to the history or state lists do not
            // reach the caller's lists.
            this.clsStateXpredict_exe = new List<double>(cls_inp.Input);
            List<double> inp_y = new List<double>(cls_inp.Output);

            if(!this.ClsStateReconf)
            {
            this.cluster_input_history_Reconfig.Add(cls_inp);
                // Oldest records are dropped until the count is back within ClsStateHist_max.
                while (this.cluster_input_history_Reconfig.Count > this.ClsStateHist_max)
                {
                    this.cluster_input_history_Reconfig.RemoveAt(0);
                }
            }

            List<double> out_y = new List<double>();
            // The record just fed to Exe is predicted immediately, so the error measures how well
            // the current cluster fits it.
            this.Calc(now, ref this.clsStateXpredict_exe, ref out_y);
            this.ClsStateYpredict_exe = new List<double>(out_y);
            if (this.ClsStateCalc)
            {


                if (this.ClsStateYpredict_exe.Count > 0)
                {
                    this.Err = 0;
                    for (int i = 0; i < this.ClsStateYpredict_exe.Count; i++)
                    {
                        // Err is the largest deviation over all outputs: prediction [1.0, 2.5]
                        // against actual [1.2, 2.0] gives max(0.2, 0.5) = 0.5.
                        this.Err = Math.Max(this.Err, Math.Abs(this.ClsStateYpredict_exe[i] - inp_y[i]));
                    }
                }
            }
            else
            {
                this.ClsStateYpredict_exe.Clear();
                for (int i = 0; i < cls_inp.Output.Count; i++)
                    this.ClsStateYpredict_exe.Add(-999);
                this.Err = -999;
            }


            // A failed prediction sets Err to -999, which is not above any threshold larger than
            // -999, so failures reset the streak rather than extend it.
            if (this.Err > this.cfg.ErrorDeltaCfg)
            {
                this.ErrCount = this.ErrCount + 1;
                // With ErrorCountCfg = 2, the third deviation in a row triggers the rebuild, and
                // only if that count does not exceed the node's maximum record count.
                if (this.ErrCount > this.cfg.ErrorCountCfg && this.cfg.ErrorCountCfg <= ((CechaConfig)this.cfg.NodeCfg).MaxRecordsNumberForClusterization)
                //число ошибок отклонения прогноза превысило
                {

                   this.ReConfig();
                }
            }
            else
            {
                this.ErrCount = 0;
            }



        }


        
        private bool MadeListDblFrmNames(Slice input, List<int[]> variable_coord, ref List<double> variable_value)
        {
            bool all_valid = true;
            for (int i=0;i<variable_coord.Count;i++)
            {
                int d1 = variable_coord[i][0];
                int d2 = variable_coord[i][1];
                // A slot is accepted when its status equals zero or Simulated. Values are appended
                // to the caller's list, and on the first other status the loop stops, keeping the
                // values already added.
                if ((input.DataStatus[d1][d2] == 0) || (input.DataStatus[d1][d2]== CPE_ValidityDataTypes.Simulated))
                {
                    variable_value.Add(input.Data[d1][d2]);
                }
                else
                {
                    all_valid = false; break;
                }
            }
            return all_valid;
        }
    }
}
