/*
 * Tests the signal viewer's settings and its form. Settings are saved, loaded and changed by
 * command-line switches through the program's internal ParametersLoader and
 * SignalViewerConfigController, reached with ViewersTests.CallInternal; PropertiesXmlStorage is
 * written, reopened and extended; and the form connects to the sample server, draws one channel's
 * wave and saves an inspection file. Call026 prefixes each type name with the program's namespace
 * before the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_SignalView;

namespace Zenledor.Tests
{
    public class SignalViewerTests
    {
        const string Program026 = "Zenledor.VD_SCADA_SignalViewer.";

        static object Call026(string type, string method, params object[] args)
        {
            return ViewersTests.CallInternal("SignalViewer", Program026 + type, method, args);
        }

        /// <summary>
        /// The switches follow the executable name, as on a real command line; the known names and
        /// defaults come from ParametersLoader, and the parsed result is passed to
        /// LoadCommandLineParameters, whose bool is returned.
        /// </summary>
        static bool ApplySwitches(SignalViewConfig config, params string[] switches)
        {
            var names = ((IEnumerable<KeyValuePair<string, string>>)Call026("ParametersLoader", "GetCommandLineParameters")).Select(p => p.Key);
            var defaults = (IEnumerable<KeyValuePair<string, string>>)Call026("ParametersLoader", "GetDefaultParameters");
            var args = new[] { "SignalViewer.exe" }.Concat(switches);
            return (bool)Call026("ParametersLoader", "LoadCommandLineParameters", config, CommandLineParametersParser.Parse(args, names, null, defaults));
        }

        [Fact]
        public void SettingsFileKeepsDefaultsAndTheSwitchesThatOverrideThem()
        {
            string file = Path.GetTempFileName();
            Call026("SignalViewerConfigController", "SaveConfiguration", file,
                    new SignalViewConfig { ConnectionServerName = "localhost", ConnectionServerPort = 4100, ShopID = 38, MachineNum = 1, AutoRequestPeriodSec = 60 });
            var config = (SignalViewConfig)Call026("SignalViewerConfigController", "LoadConfiguration", file);
            Assert.Equal(4100, config.ConnectionServerPort);

            // With the port equal to the saved 4100 and only AutoConnectMode added the call
            // returns false, while the next call, which changes server, shop, period and folder,
            // returns true.
            Assert.False(ApplySwitches(config, "/Port:4100", "/AutoConnectMode"));
            Assert.True(config.AutoConnectMode);
            Assert.True(ApplySwitches(config, "/server:srv2", "/ShopID:1", "/AutoRequestPeriodSec:5", "/InspectionFilesFolder:/tmp/insp"));
            Call026("SignalViewerConfigController", "SaveConfiguration", file, config);

            config = (SignalViewConfig)Call026("SignalViewerConfigController", "LoadConfiguration", file);
            // MachineNum stays 1 and the port 4100 because no switch set them; the expected values
            // are typed ushort and uint so the boxed elements compare equal.
            Assert.Equal(new object[] { "srv2", (ushort)4100, 1u, 1u, 5, "/tmp/insp" },
                         new object[] { config.ConnectionServerName, config.ConnectionServerPort, config.ShopID, config.MachineNum, config.AutoRequestPeriodSec, config.InspectionFilesFolder });
            // A non-numeric MachineNum makes the switch parsing throw FormatException.
            Assert.Throws<FormatException>(() => ApplySwitches(config, "/MachineNum:one"));
        }

        [Fact]
        public void PropertiesStorageReadsBackEveryChildAndKeepsItOnTheNextWrite()
        {
            string file = Path.GetTempFileName();
            // The temp file is deleted so the storage starts from no file at all.
            File.Delete(file);
            var storage = new PropertiesXmlStorage(file, true);
            storage.GetPropertySetStorage("Sub").GetPropertySetStorage("Deep").GetPropertySets().WriteProperties("R", "r");
            storage.GetPropertySetStorage("Sub").GetPropertySets().WriteProperties("Q", "q");
            storage.GetPropertySetStorage("Sub").GetPropertySets().WriteProperties("Empty", "");
            storage.GetPropertySetStorage("Sub2").GetPropertySets().WriteProperties("Z", "z");
            storage.GetPropertySets().WriteProperties("P1", "1");
            storage.GetPropertySets().WriteProperties("P2", "2");

            // Writing P3 through a reopened storage and opening once more checks the new write
            // keeps what was read: both sub-storages, P1 and P2, and the nested values.
            var reloaded = new PropertiesXmlStorage(file, true);
            reloaded.GetPropertySets().WriteProperties("P3", "3");
            reloaded = new PropertiesXmlStorage(file, true);
            Assert.Equal(new[] { "Sub", "Sub2" }, reloaded.EnumSubStorageNames());
            Assert.Equal(new[] { "P1", "P2", "P3" }, reloaded.GetPropertySets().EnumPropertySetNames());
            Assert.Equal("r", reloaded.GetExistingPropertySetStorage("Sub").GetExistingPropertySetStorage("Deep").GetPropertySets().ReadProperties("R"));
            Assert.Equal("q", reloaded.GetExistingPropertySetStorage("Sub").GetPropertySets().ReadProperties("Q"));
            // An empty value reads back as an empty string.
            Assert.Equal("", reloaded.GetExistingPropertySetStorage("Sub").GetPropertySets().ReadProperties("Empty"));
            Assert.Equal("z", reloaded.GetExistingPropertySetStorage("Sub2").GetPropertySets().ReadProperties("Z"));
        }

        [Fact]
        public void FormDrawsTheWavesOfTheConfiguredMachineAndSavesItsInspection()
        {
            ViewersTests.SampleServer().Dispose();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var config = new SignalViewConfig { ConnectionServerName = "localhost", ShopID = 1, MachineNum = 2, AutoRequestPeriodSec = 60, InspectionFilesFolder = folder };
            using (var form = new SignalViewForm(config, ViewersTests.TempStorage()))
            {
                form.SignalView.Connect();
                Assert.True(form.SignalView.Connected);
                var curves = form.SignalView.Chart.GraphPane.CurveList;
                Assert.Single(curves);
                // The wave has 1024 samples, scaled so its RMS equals the channel's current value;
                // the range allows for the sampled RMS of 1024 points.
                Assert.Equal(1024, curves[0].Points.Count);
                double rms = Math.Sqrt(Enumerable.Range(0, 1024).Average(i => curves[0].Points[i].Y * curves[0].Points[i].Y));
                Assert.InRange(rms, 1.5, 3.5);
                // The prefix length is folder.Length + 18: one separator plus the 17 characters of
                // insp-localhost#1_.
                Assert.Equal(Path.Combine(folder, "insp-localhost#1_"), form.SignalView.SaveInspection().Substring(0, folder.Length + 18));
                // The saved file must match this name pattern in the folder.
                Assert.NotEmpty(Directory.GetFiles(folder, "insp-localhost#1_*_2.dat"));
                form.SignalView.Disconnect();
            }
        }
    }
}
