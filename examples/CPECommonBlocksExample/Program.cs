/*
 * Runs three independent demonstrations in order: natural-gas properties, an input-checking block
 * followed by an output screen, and a cluster processor. The gas part evaluates two mole-fraction
 * compositions and a density-only setup over a small pressure and temperature grid. The checking
 * part drives one shared slice through eleven one-second steps and prints the raw inputs, the
 * checked values with their statuses, and two outputs. The cluster part trains a processor over
 * ten one-minute slices while its history goes to a blob folder, then configures a second
 * processor from the same folder and queries its node directly. Within each demonstration the code
 * configures a block, then initializes or feeds it slices, then reads the slice back; the
 * demonstrations share no objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CPE_Lib;
using CPE_Enum_Constants;
using CPE_CommonBlocks;
using CPE_CommonBlocks.Thermodynamics.NaturalGas;
using ClusterProcessorClassLibrary;

namespace CPECommonBlocksExample
{
    /// <summary>
    /// Runs the 008 blocks as a methodic would: gas properties of two compositions, slices through
    /// input checking (ISP) and the output screen, and a cluster node trained on slices.
    /// </summary>
    class Program
    {
        static void Main()
        {
            GasProperties();
            IspAndOutputScreen();
            ClusterPrediction();
        }

        static void GasProperties()
        {
            // Gases 1 and 2 of ISO 12213-2:2006, Annex C (mole fractions), with the Z it publishes
            // at 6 MPa for 270 K and 290 K.
            var gases = new[]
            {
                new Dictionary<string, double> { { "CH4", 0.965 }, { "C2H6", 0.018 }, { "C3H8", 0.0045 }, { "uC4H10", 0.001 }, { "nC4H10", 0.001 },
                    { "uC5H12", 0.0005 }, { "nC5H12", 0.0003 }, { "C6H14", 0.0007 }, { "N2", 0.003 }, { "CO2", 0.006 } },
                new Dictionary<string, double> { { "CH4", 0.907 }, { "C2H6", 0.045 }, { "C3H8", 0.0084 }, { "uC4H10", 0.001 }, { "nC4H10", 0.0015 },
                    { "uC5H12", 0.0003 }, { "nC5H12", 0.0004 }, { "C6H14", 0.0004 }, { "N2", 0.031 }, { "CO2", 0.005 } },
            };
            // Indexed as published[gas][temperature]; only the first two temperatures at 6 MPa
            // have a value, so for example gas 2 at 290 K shows 0.87484 and every other row leaves
            // the column blank.
            var published = new[] { new[] { 0.84053, 0.88006 }, new[] { 0.83348, 0.87484 } };
            for (int g = 0; g < gases.Length; g++)
            {
                var gas = new NaturalGas();
                // Each composition's fractions add up to 1: for gas 1, 0.965 + 0.018 + 0.0045 +
                // 0.001 + 0.001 + 0.0005 + 0.0003 + 0.0007 + 0.003 + 0.006 = 1.000, and gas 2 also
                // sums to 1.000.
                gas.SetGost30319(gases[g], true);
                Console.WriteLine("Gas {0} (ISO 12213-2 Annex C), GOST 30319.2 AGA8-92DC: Qrn = {1:F0} kJ/kg", g + 1, gas.Qrn());
                Console.WriteLine("   p, MPa    T, K        z   published z   density, kg/m3       k");
                foreach (double p in new[] { 6.0, 12.0 })
                    for (int i = 0; i < 3; i++)
                    {
                        double T = new[] { 270.0, 290.0, 330.0 }[i];
                        // The table lists kelvin, but z, density and k_ave are given degrees
                        // Celsius, so 270 K is passed as -3.15.
                        double t = T - 273.15;
                        // k_ave gets the same pressure twice and the same temperature twice, so
                        // each row gives k at a single state point.
                        Console.WriteLine("{0,8:F1} {1,7:F2} {2,8:F5} {3,13} {4,16:F3} {5,7:F4}", p, T, gas.z(p, t),
                            p == 6.0 && i < 2 ? published[g][i].ToString("F5") : "", gas.density(p, t), gas.k_ave(p, p, t, t));
                    }
            }
            var sto = new NaturalGas();
            sto.SetSTO(0.72264);
            // This setup is given only a density, and 10.05 is passed directly because these
            // methods take °C.
            Console.WriteLine("STO, density 0.72264 kg/m3 (relative 0.6) at 5 MPa, 10.05 °C: z = {0:F4}, density = {1:F3} kg/m3",
                sto.z(5.0, 10.05), sto.density(5.0, 10.05));
        }

        static void IspAndOutputScreen()
        {
            // Inputs: 0 pressure (0.5..10), 1 temperature (15 when bad), 2 flow (limits by pressure).
            var cfg = new CPE_CfgData_Process_ISP();
            // Every configuration list gets one entry per input, in input order 0, 1, 2, so entry
            // i of each list describes input i; adding an input means extending all of them
            // together.
            cfg.Attribute.AddRange(new[] { CPE_cfg_Attr.noAttr, CPE_cfg_Attr.noAttr, CPE_cfg_Attr.Attr });
            // Only input 1 has a default on bad status, and it uses the 15.0 at the same position
            // in DefaultValue.
            cfg.AttributeDefault.AddRange(new[] { CPE_cfg_defValue.NotUse, CPE_cfg_defValue.defAttrBadSetConst, CPE_cfg_defValue.NotUse });
            cfg.DefaultValue.AddRange(new[] { 0.0, 15.0, 0.0 });
            // AttrMin and AttrMax enable the fixed limits for input 0 only, so the Min and Max
            // entries of inputs 1 and 2 are placeholders.
            cfg.AttrMin.AddRange(new[] { true, false, false });
            cfg.Min.AddRange(new[] { 0.5, 0.0, 0.0 });
            cfg.AttrMax.AddRange(new[] { true, false, false });
            cfg.Max.AddRange(new[] { 10.0, 0.0, 0.0 });
            cfg.AttrMinMaxCurve.AddRange(new[] { false, false, true });
            cfg.DictionaryMaxCurve[2] = 0;
            // The curve entries for input 2 line up by position: at parameter 1 the limits are
            // 10..40, and at parameter 10 they are 50..200.
            cfg.MinMaxCurvePar[2] = new List<double> { 1, 10 };
            cfg.MinMaxCurveMin[2] = new List<double> { 10, 50 };
            cfg.MinMaxCurveMax[2] = new List<double> { 40, 200 };
            var isp = new CPE_Process_ISP();
            // The checking block is given no second argument, while the cluster processor below
            // receives blob access in the same position.
            isp.Config(cfg, null);

            // Pressure outside 1..8 MPa for more than 2 s raises output 2, a bad pressure output 1;
            // each comes again 5 s later while the cause lasts.
            var screenCfg = new CPE_Output_Screen();
            // tag_out_error 1 and tag_out_min 2 are the OutputData indices printed as out1 and
            // out2 in each row.
            screenCfg.data.Add(new CPE_Output_Node { position = 0, name_variable = 0, Min = 1, Max = 8,
                time_start = TimeSpan.FromSeconds(2), time_delay = TimeSpan.FromSeconds(5),
                tag_out_error = 1, tag_value_error = 1, tag_out_min = 2, tag_value_min = 1 });
            // The instance filled above is used only as a configuration holder; this second
            // instance is the one that runs.
            var screen = new CPE_Output_Screen();
            screen.Config(screenCfg, null);

            // The same slice object is reused for every second, and the loop overwrites all three
            // inputs and their statuses before each Process.
            var slice = new Slice(3, 3);
            isp.Init(slice);
            screen.Init(slice);
            var time = new DateTime(2026, 1, 1);
            Console.WriteLine();
            Console.WriteLine("ISP and output screen, one slice a second");
            Console.WriteLine("   s   inputs: p, t (status), q          checked p, t, q                       out1 out2");
            // Each row holds pressure, temperature, flow and the status given to the temperature
            // input; the flow drops from 100 to 50 only in the last row.
            var rows = new[]
            {
                new object[] { 5.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 5.0, 20.0, 100.0, CPE_ValidityDataTypes.bad },
                new object[] { 9.0, 20.0, 100.0, CPE_ValidityDataTypes.missed },
                new object[] { 9.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 9.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 12.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 12.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 12.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 12.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 3.0, 20.0, 100.0, CPE_ValidityDataTypes.good },
                new object[] { 3.0, 20.0, 50.0, CPE_ValidityDataTypes.good },
            };
            for (int s = 0; s < rows.Length; s++)
            {
                slice.Timestamp = time.AddSeconds(s);
                for (int i = 0; i < 3; i++)
                {
                    // The elements are boxed doubles, so the unboxing cast needs double literals
                    // such as 5.0; a literal written as 5 would box an int, and the cast would
                    // throw InvalidCastException.
                    slice.InputData[i] = (double)rows[s][i];
                    // Only temperature takes the row's status; pressure and flow are always marked
                    // good.
                    slice.InputStatus[i] = i == 1 ? (CPE_ValidityDataTypes)rows[s][3] : CPE_ValidityDataTypes.good;
                }
                // The checking block runs before the screen within each second, both on the same
                // slice.
                isp.Process(slice);
                screen.Process(slice);
                Console.Write("{0,4}   {1,5} {2,5} ({3,-6}) {4,5}  ", s, slice.InputData[0], slice.InputData[1], Name((CPE_ValidityDataTypes)rows[s][3]), slice.InputData[2]);
                for (int i = 0; i < 3; i++)
                    Console.Write(" {0,5} {1,-6}", slice.Data[0][i], Name(slice.DataStatus[0][i]));
                Console.WriteLine("  {0,4} {1,4}", slice.OutputData[1], slice.OutputData[2]);
            }
        }

        static void ClusterPrediction()
        {
            // One node learns y from x (y = 3x + 4 around x = 2 and x = 8) and predicts y for the
            // nominal x. Its history is kept as blobs in a folder.
            string folder = Path.Combine(Path.GetTempPath(), "CPECommonBlocksExample");
            // Deleting the folder first means the processor starts with no stored history from an
            // earlier run.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var blobs = new CPE_DataBlobAccess(folder);
            // Addresses are pairs of data set and name: the inputs live in set 0 and every output
            // is placed in set 1 by this helper.
            Func<int, int[]> at1 = name => new[] { 1, name };
            var cfg = new CPE_ClusterProcessor_01_cfg { NameMethodic = "Example" };
            cfg.NodeCfg.Add(new MyNode_cfg
            {
                NodeCfg = new CechaConfig { RequiredRecordsNumberForInitialClusterization = 4, RequiredRecordsNumberForClusterization = 1,
                    MaxRecordsNumberForClusterization = 50, ClusterRadius = 1.0 },
                ErrorDeltaCfg = 5, ErrorCountCfg = 3,
            });
            // One list per node, and there is a single node; x, y and nominal x are names 0, 1 and
            // 2 of set 0, matching the Set calls in the loop.
            cfg.InpX.Add(new List<int[]> { new[] { 0, 0 } });
            cfg.InpY.Add(new List<int[]> { new[] { 0, 1 } });
            cfg.InpX_Nom.Add(new List<int[]> { new[] { 0, 2 } });
            cfg.OutX.Add(new List<int[]> { at1(0) });
            cfg.OutY.Add(new List<int[]> { at1(1) });
            cfg.OutXclsmean.Add(new List<int[]> { at1(2) });
            cfg.InpX_Exe_Err.Add(new List<int[]> { at1(3) });
            cfg.OutY_Exe_Err.Add(new List<int[]> { at1(4) });
            cfg.OutNameY_clsPredictErr.Add(at1(5));
            cfg.OutNameY_clsPredictErrCount.Add(at1(6));
            cfg.OutNameT_clsPredict.Add(at1(7));
            var processor = new CPE_ClusterProcessor_01();
            processor.Config(cfg, blobs);

            // Data and DataStatus sets 0 and 1 are created here because Set writes to set 0, and
            // the print reads predicted y (name 1) and the error (name 5) back from set 1.
            var slice = new Slice(0, 0);
            slice.Data[0] = new Dictionary<int, double>();
            slice.DataStatus[0] = new Dictionary<int, CPE_ValidityDataTypes>();
            slice.Data[1] = new Dictionary<int, double>();
            slice.DataStatus[1] = new Dictionary<int, CPE_ValidityDataTypes>();
            Console.WriteLine();
            Console.WriteLine("Cluster node, trained on y = 3x + 4, predicting y for the nominal x");
            Console.WriteLine("  x train  y train  x nominal  predicted y  status                error");
            double[] xs = { 1.9, 2.1, 2.0, 7.9, 8.1, 8.0, 2.05, 7.95, 2.0, 8.0 };
            // The nominal x stays 2 for the first four slices, even for x = 7.9; the exact answers
            // are y = 3·2 + 4 = 10 and y = 3·8 + 4 = 28.
            double[] nominal = { 2, 2, 2, 2, 8, 8, 2, 8, 2, 8 };
            var time = new DateTime(2026, 1, 1);
            for (int s = 0; s < xs.Length; s++)
            {
                // One slice a minute.
                slice.Timestamp = time.AddMinutes(s);
                Set(slice, 0, xs[s]);
                // Training y is exact on the line, for example x = 1.9 gives 9.7.
                Set(slice, 1, 3 * xs[s] + 4);
                Set(slice, 2, nominal[s]);
                processor.Process(slice);
                Console.WriteLine("{0,9} {1,8:F2} {2,10} {3,12:F2}  {4,-19} {5,7:F2}", xs[s], 3 * xs[s] + 4, nominal[s],
                    slice.Data[1][1], Name(slice.DataStatus[1][1]), slice.Data[1][5]);
            }

            var restarted = new CPE_ClusterProcessor_01();
            // The second processor gets the same configuration and the same folder but no slices,
            // so its node can draw only on the stored history.
            restarted.Config(cfg, blobs);
            var node = restarted.Node[0];
            var predicted = new List<double>();
            foreach (double x in new[] { 2.0, 8.0 })
            {
                var input = new List<double> { x };
                // The same predicted list is passed to both calls and only its first element is
                // printed.
                node.Calc(time, ref input, ref predicted);
                Console.WriteLine("after a restart from the blobs in {0}: x = {1} gives y = {2:F2}", folder, x, predicted[0]);
            }
        }

        /// <summary>
        /// The status names that the blocks use; good and indef share their values with Valid
        /// (and Initial) and Questionable.
        /// </summary>
        static string Name(CPE_ValidityDataTypes status)
        {
            // Enum.ToString on a value shared by several members may return any of their names, so
            // the two shared values are named by hand.
            return status == CPE_ValidityDataTypes.good ? "good" : status == CPE_ValidityDataTypes.indef ? "indef" : status.ToString();
        }

        /// <summary>
        /// Writes only to data set 0 and always marks the value good; an existing name is
        /// overwritten.
        /// </summary>
        static void Set(Slice slice, int name, double value)
        {
            slice.Data[0][name] = value;
            slice.DataStatus[0][name] = CPE_ValidityDataTypes.good;
        }
    }
}
