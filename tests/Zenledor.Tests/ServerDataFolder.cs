using System;
using System.IO;
using System.Reflection;
using Quatemex.ASTD2.Sdko2PathesLib;
using Xunit;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.Tests
{
    /// <summary>Test classes that set the process-wide data folders run one at a time.</summary>
    [CollectionDefinition(Name)]
    public class ServerDataCollection
    {
        public const string Name = "Server data folder";
    }

    /// <summary>
    /// A copy of the server stand-in's sample data in the temp folder, named by ZENLEDOR_SERVER_DATA,
    /// and the sample install root (SampleRoot) named by ZENLEDOR_ROOT, while it lives.
    /// </summary>
    public sealed class ServerDataFolder : IDisposable
    {
        public ServerDataFolder()
        {
            string bin = Path.GetDirectoryName(new Uri(typeof(SCADAController).Assembly.CodeBase).LocalPath);
            string sample = Path.Combine(bin, "SampleData");
            Folder = Path.Combine(Path.GetTempPath(), "serverdata-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Folder, file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable(SCADAController.SERVER_DATA_VARIABLE, Folder);
            Environment.SetEnvironmentVariable(ScadaInstallInfoProvider.ROOT_VARIABLE, Path.Combine(bin, "SampleRoot"));
        }

        public string Folder { get; private set; }

        /// <summary>Runs 029 Facade_Diag from its Main; returns its exit code and what it printed.</summary>
        public static int RunFacadeDiag(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return (int)Assembly.Load("Facade_Diag").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(SCADAController.SERVER_DATA_VARIABLE, null);
            Environment.SetEnvironmentVariable(ScadaInstallInfoProvider.ROOT_VARIABLE, null);
            Directory.Delete(Folder, true);
        }
    }
}
