/*
 * Tests parse the command-line switches of two viewer programs and build their main forms through
 * reflection, since the loaders, form creators and program classes are internal. CallInternal and
 * Factory locate those types by assembly and type name, and Prepend puts a program path ahead of
 * the switches. The form tests connect SampleServer to the sample data folder and create each form
 * through Viewer.CreateForm with throwaway PropertiesXmlStorage files. They then check the chart
 * curves, the range clipping, and a saved trend file that another program's entry point dumps to
 * text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using Zenledor.VD_SCADA_ArcTrendView;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_TndView;
using Zenledor.VD_SCADA_TrendView;

namespace Zenledor.Tests
{
    public class ViewersTests
    {
        /// <summary>
        /// Calls a static member of a program's internal class; the member's own exception is
        /// thrown as it is.
        /// </summary>
        internal static object CallInternal(string assembly, string type, string method, params object[] args)
        {
            try
            {
                // GetType with true throws if the type is missing. The binding flags let the
                // lookup find private static methods as well as public ones.
                return Assembly.Load(assembly).GetType(type, true).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets Assert.Throws see the real exception type,
                // but it replaces that exception's stack trace.
                throw e.InnerException;
            }
        }

        static object Get(object config, string property)
        {
            // The config type is known only at run time, so its public properties are read by
            // name.
            return config.GetType().GetProperty(property).GetValue(config, null);
        }

        static object Load005(params string[] switches)
        {
            // The array is cast to object so Invoke takes it as the method's single argument
            // rather than as the argument list.
            return CallInternal("ArcTrendViewer", "Zenledor.ArcTrendViewer.ParametersLoader", "LoadCommandLineParameters", (object)Prepend(switches));
        }

        static object Load027(params string[] switches)
        {
            return CallInternal("TrendsViewer", "Zenledor.TrendsViewer.ParametersLoader", "LoadCommandLineParameters", (object)Prepend(switches));
        }

        static string[] Prepend(string[] switches)
        {
            var args = new string[switches.Length + 1];
            // A program path fills the first slot, and the loader receives it ahead of the
            // switches.
            args[0] = "/opt/viewer/Viewer.exe";
            switches.CopyTo(args, 1);
            return args;
        }

        [Fact]
        public void ArcTrendViewerSwitchesHaveDefaultsAndAPortOnlyForARemoteServer()
        {
            // Switch names match regardless of case ("/server", "/shopID"). With localhost,
            // /Port:99 is ignored and the port stays 0. MachineNum defaults to 0, FamilyID to
            // uint.MaxValue, Language to "ru" and MaxRange to one day.
            object config = Load005("/server:localhost", "/Port:99", "/shopID:1");
            Assert.Equal(new object[] { "localhost", (ushort)0, 1u, 0u, uint.MaxValue, "ru", TimeSpan.FromDays(1) },
                         new[] { "ConnectionServerName", "ConnectionServerPort", "ShopID", "MachineNum", "FamilyID", "Language", "MaxRange" }.Select(p => Get(config, p)));
            // A remote server keeps its port, 4100. MaxRange:-2 becomes minus two days.
            config = Load005("/Server:scada-2", "/Port:4100", "/ShopID:2", "/MachineNum:3", "/FamilyID:4", "/Language:en", "/MaxRange:-2");
            Assert.Equal(new object[] { (ushort)4100, 3u, 4u, "en", TimeSpan.FromDays(-2) },
                         new[] { "ConnectionServerPort", "MachineNum", "FamilyID", "Language", "MaxRange" }.Select(p => Get(config, p)));

            // /Server is required and must not be empty. A remote server without /Port is refused.
            // 70000 is above the ushort limit of 65535 and overflows, and a non-numeric shop id
            // gives FormatException.
            Assert.Throws<ArgumentException>(() => Load005("/ShopID:1"));
            Assert.Throws<ArgumentException>(() => Load005("/Server:", "/ShopID:1"));
            Assert.Throws<ArgumentException>(() => Load005("/Server:scada-2", "/ShopID:1"));
            Assert.Throws<OverflowException>(() => Load005("/Server:scada-2", "/Port:70000", "/ShopID:1"));
            Assert.Throws<FormatException>(() => Load005("/Server:localhost", "/ShopID:one"));
        }

        [Fact]
        public void TrendsViewerNeedsATrendFilesFolder()
        {
            object config = Load027("/Server:localhost", "/ShopID:1", "/TrendFilesFolder:/tmp/tnd");
            // The trend files folder is required and must not be empty.
            Assert.Equal("/tmp/tnd", Get(config, "TrendFilesFolder"));
            Assert.Throws<ArgumentException>(() => Load027("/Server:localhost", "/ShopID:1"));
            Assert.Throws<ArgumentException>(() => Load027("/Server:localhost", "/ShopID:1", "/TrendFilesFolder:"));
        }

        /// <summary>A server stand-in connected to its sample data.</summary>
        internal static SCADAController SampleServer()
        {
            // The environment variable points the controller to the SampleData folder beside the
            // facade assembly. It is process-wide and must be set before the controller is
            // created.
            Environment.SetEnvironmentVariable(SCADAController.SERVER_DATA_VARIABLE, Path.Combine(Path.GetDirectoryName(typeof(SCADAController).Assembly.Location), "SampleData"));
            var controller = new SCADAController(CultureInfo.InvariantCulture);
            Assert.Null(controller.Connect("localhost", 0));
            return controller;
        }

        internal static PropertiesXmlStorage TempStorage()
        {
            // Each storage gets its own unique .cfg path under the temp folder.
            return new PropertiesXmlStorage(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg"), true);
        }

        /// <summary>The form factory that a program's Main hands to Viewer.Run.</summary>
        static CreateFormHandler Factory(string assembly, string program, object config)
        {
            // The nested Program+FormCreator type is built with the parsed config as its
            // constructor argument. Its instance method CreateForm becomes the delegate.
            object creator = Activator.CreateInstance(Assembly.Load(assembly).GetType(program + "+FormCreator", true), config);
            return (CreateFormHandler)Delegate.CreateDelegate(typeof(CreateFormHandler), creator, "CreateForm");
        }

        [Fact]
        public void ArchiveFormShowsTheChosenFamilyOfTheChosenMachineOverMaxRange()
        {
            // MaxRange:2 limits the shown range to two days.
            object config = Load005("/Server:localhost", "/ShopID:1", "/MachineNum:2", "/FamilyID:2", "/MaxRange:2");
            using (SCADAController server = SampleServer())
            using (var form = (ArcTrendViewForm)Viewer.CreateForm(Factory("ArcTrendViewer", "Zenledor.ArcTrendViewer.Program", config), server, 1, TempStorage(), TempStorage()))
            {
                Assert.Equal(new object[] { 2u, 2u, TimeSpan.FromDays(2) }, new object[] { form.SelectedMachine.LogicNumber, form.SelectedFamily.ID, form.RangeTo - form.RangeFrom });
                Assert.Equal(new[] { "СКЗ виброскорости, опора 3 В", "Осевой сдвиг ротора" }, form.Chart.GraphPane.CurveList.Select(c => c.Label.Text));
                // Each curve is expected to hold between 190 and 193 points over the two days.
                Assert.All(form.Chart.GraphPane.CurveList, c => Assert.InRange(c.Points.Count, 190, 193));

                // A three-day request is clipped back to MaxRange, which leaves two days.
                form.RangeFrom = form.RangeTo.AddDays(-3);
                form.ShowTrends();
                Assert.Equal(TimeSpan.FromDays(2), form.RangeTo - form.RangeFrom);
            }
        }

        [Fact]
        public void DayFormSavesTheShownRangeAsATrendFileThat017Dumps()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            object config = Load027("/Server:localhost", "/ShopID:1", "/MachineNum:1", "/FamilyID:3", "/TrendFilesFolder:" + folder);
            string file;
            using (SCADAController server = SampleServer())
            using (var form = (Trend24ViewForm)Viewer.CreateForm(Factory("TrendsViewer", "Zenledor.TrendsViewer.Program", config), server, 1, TempStorage(), TempStorage()))
            {
                Assert.Equal(3, form.Chart.GraphPane.CurveList.Count);
                // SaveTrendFile returns the written path, and the path is kept after the form is
                // disposed.
                file = form.SaveTrendFile();
            }
            // The file name starts with "tnd24-", the server name, then "#1_".
            Assert.StartsWith(Path.Combine(folder, "tnd24-localhost#1_"), file);

            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            // Console input is replaced with an empty reader so any read returns at once, and
            // output goes to a discarded writer. finally restores both.
            Console.SetIn(new StringReader(""));
            Console.SetOut(new StringWriter());
            try
            {
                // The string array is wrapped in object[] so the entry point receives it as its
                // args parameter. Exit code 0 means success.
                Assert.Equal(0, Assembly.Load("Astd3Tnd64Dump").EntryPoint.Invoke(null, new object[] { new[] { file, "/meta" } }));
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            // The dump is written beside the trend file with a .txt extension and read as code
            // page 1251.
            string dump = File.ReadAllText(Path.ChangeExtension(file, ".txt"), Encoding.GetEncoding(1251));
            Assert.Contains("Trends Count: 9", dump);
            Assert.Contains("Tag: 'T1'", dump);
            Assert.Contains("Time step: 00:15:00", dump);
        }
    }
}
