/*
 * Keeps a bounded history of (time, X, Y) records, groups it into clusters by X, and predicts Y
 * from the cluster means. Config binds the node to two streams and loads any saved history and
 * clusters from them. Exe then adds a record, reclusters once enough records have arrived, saves
 * both streams and predicts; Calc predicts without adding anything. Exe, Calc, Clusterize and Save
 * all work on the shared history, clusters and newRecords fields. Exe and Calc return false until
 * Config has run, and again after DeActivate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ClusterProcessorClassLibrary
{
    /// <summary>
    /// A clustering node. Exe adds a record (X, Y) to the history, which keeps the newest
    /// MaxRecordsNumberForClusterization records; once enough records have come (first
    /// RequiredRecordsNumberForInitialClusterization, later RequiredRecordsNumberForClusterization
    /// new ones) the history is clustered again: in time order each record joins the nearest
    /// cluster whose mean X lies within ClusterRadius, or begins a new one. Calc predicts Y for X
    /// as the mean Y of the nearest cluster. The history and the clusters are kept in the two
    /// streams given to Config: loaded there and saved into them after each Exe.
    /// </summary>
    public class CProcessorNodeBase<THistory, TInput>
        where THistory : CRTInputNode, new()
        where TInput : CRTInputNode
    {
        /// <summary>
        /// Read through Cecha, so anything other than a CechaConfig fails with a cast exception on
        /// the first Exe.
        /// </summary>
        public object cfg;
        Stream resultStream;
        Stream historyStream;
        bool active;
        List<THistory> history = new List<THistory>();
        List<List<THistory>> clusters = new List<List<THistory>>();
        /// <summary>
        /// Counts records added since the last clustering. It is saved with the clusters, so the
        /// count toward the next clustering carries over a restart.
        /// </summary>
        int newRecords;

        CechaConfig Cecha { get { return (CechaConfig)cfg; } }

        public bool Config(object nodeCfg, Stream resultStream, Stream historyStream, object nodeId)
        {
            this.cfg = nodeCfg;
            this.resultStream = resultStream;
            this.historyStream = historyStream;
            // An empty stream means nothing was saved, so the node keeps its empty history;
            // otherwise reading starts at the front whatever position the stream had.
            if (historyStream.Length > 0)
            {
                historyStream.Position = 0;
                history = ReadRecords(new BinaryReader(historyStream));
            }
            if (resultStream.Length > 0)
            {
                resultStream.Position = 0;
                var reader = new BinaryReader(resultStream);
                // Same layout that Save writes: the newRecords counter, the number of clusters,
                // then each cluster as a record list.
                newRecords = reader.ReadInt32();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    clusters.Add(ReadRecords(reader));
            }
            active = true;
            return true;
        }

        public bool Exe(TInput input, ref ClusterCenter center, ref COutput output)
        {
            if (!active)
                return false;
            // The lists are copied, so later changes to the caller's input lists do not reach the
            // stored record.
            history.Add(new THistory { Tm = input.Tm, Input = new List<double>(input.Input), Output = new List<double>(input.Output) });
            // Drops the oldest records first, so only the newest MaxRecordsNumberForClusterization
            // stay.
            while (history.Count > Cecha.MaxRecordsNumberForClusterization)
                history.RemoveAt(0);
            newRecords++;
            // With the defaults (10 initial, then 1), the first clustering happens on the 10th
            // record and every later record starts another.
            if (clusters.Count == 0 ? history.Count >= Cecha.RequiredRecordsNumberForInitialClusterization
                                    : newRecords >= Cecha.RequiredRecordsNumberForClusterization)
                Clusterize();
            // Saves on every call, not only after clustering, so the new record and the counter
            // are always persisted.
            Save();
            // Exe still returns true when no clusters exist yet; center and output are then left
            // as they were.
            if (clusters.Count > 0)
                Calc(input, ref center, ref output);
            return true;
        }

        public bool Calc(TInput input, ref ClusterCenter center, ref COutput output)
        {
            if (!active || clusters.Count == 0)
                return false;
            // Ranks every cluster by the Euclidean distance from the input X to that cluster's
            // mean X.
            var nearest = clusters.OrderBy(c => Distance(input.Input, MeanOf(c, r => r.Input))).ToList();
            center.tC = nearest[0].Select(r => r.Tm).ToList();
            center.xC = nearest[0].Select(r => new List<double>(r.Input)).ToList();
            // At least one prediction is made, even for Count 0. With fewer clusters than Count,
            // the array is shorter than Count.
            output.output = nearest.Take(Math.Max(1, output.Count)).Select(c => MeanOf(c, r => r.Output)).ToArray();
            return true;
        }

        public void DeActivate()
        {
            active = false;
        }

        /// <summary>
        /// Forgets the records and clusters, also in the two streams, and lets the streams go, so
        /// that a node configured on the same streams afterwards starts afresh.
        /// </summary>
        public void DeInit()
        {
            history = new List<THistory>();
            clusters = new List<List<THistory>>();
            newRecords = 0;
            Save();
            resultStream = null;
            historyStream = null;
        }

        void Clusterize()
        {
            clusters = new List<List<THistory>>();
            foreach (THistory record in history)
            {
                List<THistory> best = null;
                // Starting at ClusterRadius means only clusters within the radius can qualify. The
                // <= lets a later cluster at an equal distance win a tie.
                double bestDistance = Cecha.ClusterRadius;
                // Records are taken in history order and means are recomputed as clusters grow, so
                // order matters. With radius 1 and X = 0, 0.8, 1.7, the first two form one cluster
                // (mean 0.4); 1.7 lies 1.3 from that mean and starts a second.
                foreach (List<THistory> cluster in clusters)
                {
                    double d = Distance(record.Input, MeanOf(cluster, r => r.Input));
                    if (d <= bestDistance)
                    {
                        best = cluster;
                        bestDistance = d;
                    }
                }
                if (best == null)
                    clusters.Add(best = new List<THistory>());
                best.Add(record);
            }
            // The next clustering now waits for RequiredRecordsNumberForClusterization new
            // records.
            newRecords = 0;
        }

        static List<double> MeanOf(List<THistory> cluster, Func<THistory, List<double>> part)
        {
            var mean = new List<double>();
            // Takes the mean component by component, with the length taken from the first record,
            // so the cluster must hold at least one record. Each cluster made by Clusterize gets
            // its first record as it is created.
            for (int i = 0; i < part(cluster[0]).Count; i++)
                mean.Add(cluster.Average(r => part(r)[i]));
            return mean;
        }

        static double Distance(List<double> a, List<double> b)
        {
            double sum = 0;
            // Sums over the length of a, so b must be at least as long.
            for (int i = 0; i < a.Count; i++)
                sum += (a[i] - b[i]) * (a[i] - b[i]);
            return Math.Sqrt(sum);
        }

        void Save()
        {
            if (historyStream != null && historyStream.CanWrite)
            {
                // Truncates before writing so that a shorter state leaves no stale bytes from the
                // previous save. Streams that cannot be written are skipped.
                historyStream.SetLength(0);
                WriteRecords(new BinaryWriter(historyStream), history);
                historyStream.Flush();
            }
            if (resultStream != null && resultStream.CanWrite)
            {
                resultStream.SetLength(0);
                var writer = new BinaryWriter(resultStream);
                writer.Write(newRecords);
                writer.Write(clusters.Count);
                foreach (List<THistory> cluster in clusters)
                    WriteRecords(writer, cluster);
                resultStream.Flush();
            }
        }

        static void WriteRecords(BinaryWriter writer, List<THistory> records)
        {
            // Per list: the record count, then for each record Tm, the Input count and values, and
            // the Output count and values. ReadRecords reads this layout back.
            writer.Write(records.Count);
            foreach (THistory r in records)
            {
                writer.Write(r.Tm);
                foreach (List<double> values in new[] { r.Input, r.Output })
                {
                    writer.Write(values.Count);
                    values.ForEach(writer.Write);
                }
            }
            writer.Flush();
        }

        static List<THistory> ReadRecords(BinaryReader reader)
        {
            var records = new List<THistory>();
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
                // A new THistory starts with empty Input and Output lists, which the loop fills in
                // place.
                var r = new THistory { Tm = reader.ReadDouble() };
                foreach (List<double> values in new[] { r.Input, r.Output })
                    for (int i = reader.ReadInt32(); i > 0; i--)
                        values.Add(reader.ReadDouble());
                records.Add(r);
            }
            return records;
        }
    }
}
