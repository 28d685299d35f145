using System;
using System.Linq;
using System.Reflection;
using Xunit;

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
                return Assembly.Load(assembly).GetType(type, true).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static object Get(object config, string property)
        {
            return config.GetType().GetProperty(property).GetValue(config, null);
        }

        static object Load005(params string[] switches)
        {
            return CallInternal("ArcTrendViewer", "Zenledor.ArcTrendViewer.ParametersLoader", "LoadCommandLineParameters", (object)Prepend(switches));
        }

        static object Load027(params string[] switches)
        {
            return CallInternal("TrendsViewer", "Zenledor.TrendsViewer.ParametersLoader", "LoadCommandLineParameters", (object)Prepend(switches));
        }

        static string[] Prepend(string[] switches)
        {
            var args = new string[switches.Length + 1];
            args[0] = "/opt/viewer/Viewer.exe";
            switches.CopyTo(args, 1);
            return args;
        }

        [Fact]
        public void ArcTrendViewerSwitchesHaveDefaultsAndAPortOnlyForARemoteServer()
        {
            object config = Load005("/server:localhost", "/Port:99", "/shopID:1");
            Assert.Equal(new object[] { "localhost", (ushort)0, 1u, 0u, uint.MaxValue, "ru", TimeSpan.FromDays(1) },
                         new[] { "ConnectionServerName", "ConnectionServerPort", "ShopID", "MachineNum", "FamilyID", "Language", "MaxRange" }.Select(p => Get(config, p)));
            config = Load005("/Server:scada-2", "/Port:4100", "/ShopID:2", "/MachineNum:3", "/FamilyID:4", "/Language:en", "/MaxRange:-2");
            Assert.Equal(new object[] { (ushort)4100, 3u, 4u, "en", TimeSpan.FromDays(-2) },
                         new[] { "ConnectionServerPort", "MachineNum", "FamilyID", "Language", "MaxRange" }.Select(p => Get(config, p)));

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
            Assert.Equal("/tmp/tnd", Get(config, "TrendFilesFolder"));
            Assert.Throws<ArgumentException>(() => Load027("/Server:localhost", "/ShopID:1"));
            Assert.Throws<ArgumentException>(() => Load027("/Server:localhost", "/ShopID:1", "/TrendFilesFolder:"));
        }
    }
}
