/*
 * Runs the 3.0-to-3.1 configuration converter over a fresh copy of the example's sample 3.0 set
 * and checks the files it writes. The constructor finds the solution folder, copies the samples
 * into a unique source folder under temp and creates a unique destination; Dispose deletes both,
 * so each test may edit its own copy without touching the others. Convert asks the converter for
 * its supported file names, converts them all into the destination with the en-US culture, and
 * returns the results keyed by bare file name; Load reads one converted file as XML. The tests
 * cover a full conversion checked against the 3.1 schema, tag recoding in formulas and criteria,
 * tags too large to recode, a broken system config and a missing file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;
using System.Xml.Schema;
using Xunit;
using Zenledor.SCADA.ScadaCfgConverter;

namespace Zenledor.Tests
{
    public class ScadaCfgConverterTests : IDisposable
    {
        /// <summary>
        /// A new GUID in each folder name keeps test instances, which xUnit creates once per test,
        /// from sharing folders.
        /// </summary>
        private readonly string m_Src = Path.Combine(Path.GetTempPath(), "cfg30_" + Guid.NewGuid().ToString("N"));
        private readonly string m_Dst = Path.Combine(Path.GetTempPath(), "cfg31_" + Guid.NewGuid().ToString("N"));

        // A copy of the example's sample 3.0 set, so that a test can change it.
        public ScadaCfgConverterTests()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until the folder that holds Zenledor.sln; if none is
            // found up to the root, GetDirectoryName yields null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "Zenledor.sln")))
            {
                // Trimming the trailing separator matters: for a path ending in one,
                // GetDirectoryName returns the same folder and the loop would not move up.
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            Directory.CreateDirectory(m_Src);
            Directory.CreateDirectory(m_Dst);
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "examples", "ScadaCfgConverterExample", "Sample30")))
            {
                File.Copy(file, Path.Combine(m_Src, Path.GetFileName(file)));
            }
        }

        public void Dispose()
        {
            Directory.Delete(m_Src, true);
            Directory.Delete(m_Dst, true);
        }

        private Dictionary<string, FileConversionResult> Convert(out Dictionary<string, IFileConversionInfo> results)
        {
            ICfgConverter converter = new ConverterCfg_30_31();
            List<string> names;
            converter.GetSupportedFiles(out names);
            // Each supported name is joined to the source folder, so the results come back keyed
            // by full source path; that is why tests look them up with Path.Combine(m_Src, name).
            converter.ConvertFiles(names.ConvertAll(n => Path.Combine(m_Src, n)), m_Dst, new CultureInfo("en-US"), out results);
            Dictionary<string, FileConversionResult> byName = new Dictionary<string, FileConversionResult>();
            foreach (KeyValuePair<string, IFileConversionInfo> kvp in results)
            {
                // Re-keyed by bare name so tests can write byName["sdko2_config.xml"]; the
                // full-path dictionary still goes back through the out parameter for warnings and
                // exceptions.
                byName[Path.GetFileName(kvp.Key)] = kvp.Value.FileConversionResult;
            }
            return byName;
        }

        private XmlDocument Load(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(m_Dst, name));
            return doc;
        }

        [Fact]
        public void SampleSetConvertsAndConfigPassesTheSchema31()
        {
            Dictionary<string, IFileConversionInfo> results;
            Dictionary<string, FileConversionResult> byName = Convert(out results);

            // Seven supported files, and all seven must convert.
            Assert.Equal(7, byName.Count);
            Assert.All(byName.Values, r => Assert.Equal(FileConversionResult.Converted, r));

            ResourceManager rm = new ResourceManager("Zenledor.SCADA.ScadaCfgConverter.Properties.Resources",
                typeof(ConverterCfg_30_31).Assembly);
            XmlDocument cfg = Load("sdko2_config.xml");
            // The 3.1 schema is read from the converter assembly's resources; Validate with a null
            // handler throws on the first schema error, which fails the test.
            cfg.Schemas.Add(XmlSchema.Read(new StringReader(rm.GetString("sdko2_config_31")), null));
            cfg.Validate(null);
            Assert.Equal("V1V1", cfg.SelectSingleNode("//machine_model[@id=1]//family[@id=1]/tag/@tag").Value);
            Assert.Equal("Pump shop", cfg.SelectSingleNode("/sdko2_config/topology/shops/shop[@id=1]/@desc").Value);
            Assert.Equal("8085", Load("vcs_servers.xml").SelectSingleNode("/root/Plant/Shop[@id=1]/Server/@port").Value);
        }

        [Fact]
        public void TagsAreRecodedInFormulasAndCriteria()
        {
            Dictionary<string, IFileConversionInfo> results;
            Convert(out results);

            XmlDocument fcalc = Load("sdko2_fcalculator.xml");
            XmlNode formula = fcalc.SelectSingleNode("//Formulas[@MachineID=1]/Formula[@Order=3]");
            Assert.Equal("MH", formula.Attributes["Result"].Value);
            Assert.Equal("V1V1 * 2 + T1 / 60", formula.InnerText);
            // T401 has no 3.1 tag: the text is kept, marked, and a warning names it.
            Assert.StartsWith("#NOT CONVERTED#", fcalc.SelectSingleNode("//Formula[@Order=4]").InnerText);
            // The warning for the unconvertible formula must name its tag number.
            Assert.Contains(results[Path.Combine(m_Src, "sdko2_fcalculator.xml")].Warnings, w => w.Contains("401"));

            XmlDocument insp = Load("svid2_inspection.xml");
            // A full range of one channel collapses to a wildcard; criteria are renumbered from 1.
            Assert.Equal("max([V1V*]) > 7.1", insp.SelectSingleNode("//Criteria/Criterion[@ID=1]/@Expression").Value);
            Assert.Equal("[R1] > 100 and [T1] > 500", insp.SelectSingleNode("//Criteria/Criterion[@ID=2]/@Expression").Value);
            Assert.Equal(2, insp.SelectNodes("//Machines/Machine[@ShopID=1]").Count);
            Assert.NotNull(insp.SelectSingleNode("//Download/@Attempts"));
        }

        [Fact]
        public void TagAbove65535IsMarkedNotConvertedAndTheFilesStillConvert()
        {
            string inspFile = Path.Combine(m_Src, "svid2_inspection.xml");
            // Criterion 2 gets tag 70000 and [400] becomes a range ending at 65535; formula 4 gets
            // T70000. Each unconvertible spot must be marked and warned about, yet the files still
            // count as Converted.
            File.WriteAllText(inspFile, File.ReadAllText(inspFile).Replace("[205] &gt; 500", "[70000] &gt; 500").Replace("[400]", "[65530-65535]"));
            string fcalcFile = Path.Combine(m_Src, "sdko2_fcalculator.xml");
            File.WriteAllText(fcalcFile, File.ReadAllText(fcalcFile).Replace("T401", "T70000"));
            Dictionary<string, IFileConversionInfo> results;
            Dictionary<string, FileConversionResult> byName = Convert(out results);

            Assert.Equal(FileConversionResult.Converted, byName["svid2_inspection.xml"]);
            Assert.StartsWith("#NOT CONVERTED#", Load("svid2_inspection.xml").SelectSingleNode("//Criteria/Criterion[@ID=2]/@Expression").Value);
            Assert.Contains(results[inspFile].Warnings, w => w.Contains("70000"));
            // The range is reported in its written form, 65530-65535.
            Assert.Contains(results[inspFile].Warnings, w => w.Contains("65530-65535"));

            Assert.Equal(FileConversionResult.Converted, byName["sdko2_fcalculator.xml"]);
            Assert.StartsWith("#NOT CONVERTED#", Load("sdko2_fcalculator.xml").SelectSingleNode("//Formula[@Order=4]").InnerText);
            Assert.Contains(results[fcalcFile].Warnings, w => w.Contains("70000"));
        }

        [Fact]
        public void BrokenSystemConfigStopsTheBatch()
        {
            string cfg = Path.Combine(m_Src, "sdko2_config.xml");
            // Dropping default_sau_settings breaks the 3.0 system config; its failure message must
            // mention 3.0.
            File.WriteAllText(cfg, File.ReadAllText(cfg).Replace("<default_sau_settings MinInteger=\"0\" MaxInteger=\"32767\" />", ""));
            Dictionary<string, IFileConversionInfo> results;
            Dictionary<string, FileConversionResult> byName = Convert(out results);

            Assert.Equal(FileConversionResult.Failed, byName["sdko2_config.xml"]);
            Assert.Contains("3.0", results[cfg].Exception.Message);
            byName.Remove("sdko2_config.xml");
            // After the config fails, every other file is NotProcessed and the destination stays
            // empty.
            Assert.All(byName.Values, r => Assert.Equal(FileConversionResult.NotProcessed, r));
            Assert.Empty(Directory.GetFiles(m_Dst));
        }

        [Fact]
        public void AbsentFileIsNotFound()
        {
            // Only the deleted file is NotFound; the rest still convert and no output is made for
            // it.
            File.Delete(Path.Combine(m_Src, "sdko2_modbus.xml"));
            Dictionary<string, IFileConversionInfo> results;
            Dictionary<string, FileConversionResult> byName = Convert(out results);

            Assert.Equal(FileConversionResult.NotFound, byName["sdko2_modbus.xml"]);
            Assert.Equal(FileConversionResult.Converted, byName["sdko2_saucollector.xml"]);
            Assert.False(File.Exists(Path.Combine(m_Dst, "sdko2_modbus.xml")));
        }
    }
}
