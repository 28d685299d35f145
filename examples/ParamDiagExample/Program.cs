// Example of 004 and 025: reads two parameters of a machine over a range of the server's local time
// through ParamDiagReader, pairs them by time and prints the histogram of the first one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MeasurementsAnalizers;
using Zenledor.TagConversionUtilsLib;
using Zenledor.VD_SCADA_ParamDiag;

namespace ParamDiagExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Six arguments are required and a seventh is optional; with fewer, the usage is
            // printed and the exit code is 1.
            if (args.Length < 6)
            {
                Console.WriteLine("ParamDiagExample <shopID> <machineNum> <tagX> <tagY> <from> <to> [roundSeconds]");
                Console.WriteLine("  from, to: server local time, e.g. \"2026-12-13 08:00\"; roundSeconds: pairing step (0: exact times)");
                return 1;
            }
            // The basic log4net configuration sends log output to the console.
            log4net.Config.BasicConfigurator.Configure();
            string tagX = args[2], tagY = args[3];
            // Both times are parsed with the invariant culture and passed on unchanged, with no
            // time-zone conversion.
            DateTime from = DateTime.Parse(args[4], CultureInfo.InvariantCulture), to = DateTime.Parse(args[5], CultureInfo.InvariantCulture);
            using (var reader = new ParamDiagReader("localhost", 0))
            {
                reader.SetConfig(new ParamDiagReaderConfig {
                    ShopID = uint.Parse(args[0]), MachineID = uint.Parse(args[1]), TrendTagIDs = new[] { tagX, tagY } });
                // A null result is treated as a read failure and gives exit code 2.
                Dictionary<long, List<ParamDiagReaderSliceDO>> data = reader.ReadData(from, to);
                if (data == null)
                    return 2;
                // The result is keyed by the integer form of each tag, so both tags are converted
                // the same way before lookup; a tag absent from the result makes the indexer throw
                // KeyNotFoundException.
                List<ParamDiagReaderSliceDO> x = data[TagConverter.StrTag2IntTag(tagX)], y = data[TagConverter.StrTag2IntTag(tagY)];
                Console.WriteLine("{0}: {1} values, {2}: {3} values, {4:yyyy-MM-dd HH:mm} - {5:yyyy-MM-dd HH:mm}", tagX, x.Count, tagY, y.Count, from, to);

                // The pairing step defaults to 0 seconds when the seventh argument is missing.
                var converter = new MeasurementsConverter(TimeSpan.FromSeconds(args.Length > 6 ? double.Parse(args[6], CultureInfo.InvariantCulture) : 0));
                float[,] pairs = converter.ConvertFrom(x, y);
                int count = pairs.GetLength(0);
                Console.WriteLine("{0} pairs ({1}, {2})", count, tagX, tagY);
                // Returning here also keeps Min and Max away from an empty array, on which they
                // throw.
                if (count == 0)
                    return 0;
                // Column 0 of each pair holds tagX, so the histogram covers the first parameter
                // only.
                float[] values = Enumerable.Range(0, count).Select(i => pairs[i, 0]).ToArray();
                var builder = new SCADA_HistogramBuilder(pairs);
                List<SCADA_HistogramBuilder.SCADA_HistogramSubRange> histogram = builder.CalculateHistogramDataFor(values.Min(), values.Max());
                Console.WriteLine("Histogram of {0}, {1} ranges:", tagX, histogram.Count);
                // Every range but the last prints as half-open, and the last is closed so that it
                // includes the maximum.
                for (int i = 0; i < histogram.Count; i++)
                    Console.WriteLine("  [{0,10:0.###}; {1,10:0.###}{2}  {3,5}  {4,6:0.000}", histogram[i].LowestValue, histogram[i].HighestValue,
                        i < histogram.Count - 1 ? ")" : "]", histogram[i].ObservationsCount, histogram[i].GetWeight());
                return 0;
            }
        }
    }
}
