using System.Collections.Generic;

namespace ClusterProcessorClassLibrary
{
    /// <summary>
    /// A record of a node: time (OA date), inputs X and outputs Y.
    /// </summary>
    public class CRTInputNode
    {
        public double Tm;
        public List<double> Input = new List<double>();
        public List<double> Output = new List<double>();
    }

    /// <summary>
    /// A record as the node keeps it in its history.
    /// </summary>
    public class CHistoryInputNode : CRTInputNode
    {
    }

    /// <summary>
    /// Predictions of a node: output[0] holds Y of the nearest cluster, output[1] of the next
    /// nearest, up to the count asked for. Null until a prediction is made.
    /// </summary>
    public class COutput
    {
        public readonly int Count;
        public List<double>[] output;

        public COutput(int count)
        {
            Count = count;
        }
    }

    /// <summary>
    /// A cluster: the times (OA dates, oldest first, so tC[0] is when the cluster began) and the X
    /// rows of its records.
    /// </summary>
    public class ClusterCenter
    {
        public List<double> tC = new List<double>();
        public List<List<double>> xC = new List<List<double>>();
    }

    /// <summary>
    /// Clustering settings of a node.
    /// </summary>
    public class CechaConfig
    {
        /// <summary>Records needed before the first clustering.</summary>
        public int RequiredRecordsNumberForInitialClusterization = 10;
        /// <summary>New records that start the next clustering.</summary>
        public int RequiredRecordsNumberForClusterization = 1;
        /// <summary>The newest records kept and clustered.</summary>
        public int MaxRecordsNumberForClusterization = 100;
        /// <summary>A record joins the nearest cluster whose mean X lies within this distance,
        /// otherwise it begins a new cluster.</summary>
        public double ClusterRadius = 1.0;
    }
}
