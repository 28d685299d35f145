using System.Collections.Generic;
using ClusterProcessorClassLibrary;

namespace CPE_CommonBlocks
{
    /// <summary>
    /// Configuration of one cluster node (MyNode).
    /// </summary>
    public class MyNode_cfg
    {
        /// <summary>Clustering settings of the node.</summary>
        public CechaConfig NodeCfg = new CechaConfig();
        /// <summary>Feed the seed records DataInitialFromPolynomX/Y on the first Config.</summary>
        public bool InitialFromPolynom;
        public List<List<double>> DataInitialFromPolynomX = new List<List<double>>();
        public List<List<double>> DataInitialFromPolynomY = new List<List<double>>();
        /// <summary>Predict from the cluster mean instead of the nominal inputs.</summary>
        public bool PredictFromMean;
        /// <summary>Every n-th record is trained.</summary>
        public int node_decimation_count_cfg = 1;
        /// <summary>A prediction error above this counts as an error.</summary>
        public double ErrorDeltaCfg;
        /// <summary>The node is rebuilt after more than this many errors in a row.</summary>
        public int ErrorCountCfg;
    }

    /// <summary>
    /// Configuration of CPE_ClusterProcessor_01: one MyNode_cfg per node, and per node the slice
    /// places ({position, name}) of its values.
    /// </summary>
    public class CPE_ClusterProcessor_01_cfg
    {
        public string NameMethodic;
        public List<MyNode_cfg> NodeCfg = new List<MyNode_cfg>();
        /// <summary>Training inputs and outputs.</summary>
        public List<List<int[]>> InpX = new List<List<int[]>>();
        public List<List<int[]>> InpY = new List<List<int[]>>();
        /// <summary>Nominal inputs, used for the prediction unless PredictFromMean.</summary>
        public List<List<int[]>> InpX_Nom = new List<List<int[]>>();
        /// <summary>The inputs of the prediction and the predicted outputs.</summary>
        public List<List<int[]>> OutX = new List<List<int[]>>();
        public List<List<int[]>> OutY = new List<List<int[]>>();
        /// <summary>Mean inputs of the current cluster.</summary>
        public List<List<int[]>> OutXclsmean = new List<List<int[]>>();
        /// <summary>The last trained inputs and what the node predicted for them.</summary>
        public List<List<int[]>> InpX_Exe_Err = new List<List<int[]>>();
        public List<List<int[]>> OutY_Exe_Err = new List<List<int[]>>();
        /// <summary>Prediction error, its count in a row, and the time of the current cluster.</summary>
        public List<int[]> OutNameY_clsPredictErr = new List<int[]>();
        public List<int[]> OutNameY_clsPredictErrCount = new List<int[]>();
        public List<int[]> OutNameT_clsPredict = new List<int[]>();
    }
}
