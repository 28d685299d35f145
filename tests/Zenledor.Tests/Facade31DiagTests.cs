/*
 * Runs the entry point of Facade_Diag with command-line switches against a fresh copy of the
 * sample server data, and checks its exit codes, its printed text and the files it writes into
 * that copy. Each test gets its own folder from ServerDataFolder, created in the constructor and
 * deleted in Dispose. The collection attribute makes xUnit run these classes one after another,
 * because the folder is named through process-wide environment variables. The tests cover machine
 * listing, help text, server files, the event log, interface checks, shop state, reports and
 * argument errors.
 */
using System;
using System.IO;
using Xunit;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.Tests
{
    /// <summary>029 Facade_Diag from its Main against a copy of the server stand-in's sample data.</summary>
    [Collection(ServerDataCollection.Name)]
    public class Facade31DiagTests : IDisposable
    {
        private readonly ServerDataFolder m_Folder = new ServerDataFolder();
        private readonly string m_Data;

        public Facade31DiagTests()
        {
            m_Data = m_Folder.Folder;
        }

        public void Dispose()
        {
            m_Folder.Dispose();
        }

        /// <summary>
        /// In these tests exit code 0 means success and 2 marks an unknown shop or a bad argument.
        /// Code 1 is seen only when no switches are given.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            return ServerDataFolder.RunFacadeDiag(out output, args);
        }

        [Fact]
        public void Sdko2ConfigPrintsTheMachinesOfAShopAndFailsForAnUnknownShop()
        {
            string output;
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:GetMachinesInfo", "/shopID:2"));
            Assert.Contains("Description = ГПА №3", output);
            Assert.Contains("Description = ГПА-10 Заря", output);
            Assert.DoesNotContain("ГПА №1", output);

            // Shop 9 is not in the sample data, so the run ends with exit code 2 and the message
            // names that shop.
            Assert.Equal(2, Run(out output, "/server:localhost", "/function:GetMachinesInfo", "/shopID:9"));
            Assert.Contains("Цех 9", output);
        }

        [Fact]
        public void TheHelpNamesTheReportParameterFunctionThatRuns()
        {
            string output;
            // With no switches the program prints its help and the exit code is not checked. The
            // help must list the function name that the next call then runs with success.
            Run(out output);
            Assert.Contains("GetReportParameterAdditionalProperties - ", output);
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:GetReportParameterAdditionalProperties", "/shopID:1", "/machineID:1"));
            Assert.Contains("ParameterViewHandbooks", output);
        }

        [Fact]
        public void ServerFilesSavesADataFileThatTheFolderListThenShows()
        {
            string client = Path.Combine(m_Data, "client.txt");
            File.WriteAllText(client, "notes");
            string output;
            // The server file name carries a subfolder. The read below expects the file under
            // Files\ClientData\shift in the data copy, so that subfolder must be created by the
            // save.
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:SaveToServerDataFile", "/serverDataFileType:ClientData",
                @"/serverFileName:shift\notes.txt", "/clientFileName:" + client));
            Assert.Equal("notes", File.ReadAllText(Path.Combine(m_Data, "Files", "ClientData", "shift", "notes.txt")));

            Assert.Equal(0, Run(out output, "/server:localhost", "/function:GetAstdFolderFileList", "/serverDataFileType:ClientData",
                "/folder:shift", "/filterPattern:*.txt"));
            Assert.Contains("notes.txt", output);
        }

        [Fact]
        public void EventLogAppendsTheEventToTheServerLog()
        {
            string output;
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:WriteLogEvent", "/evLogSrc:Diag", "/evLogSrcDesc:test",
                "/logEvType:Warning", "/logEvCat:Admin", "/logEvText:oil pressure low"));
            // The log line is tab-separated and ends with type, category, source and text. Only
            // its tail is compared, which leaves out whatever the line starts with.
            Assert.EndsWith("\tWarning\tAdmin\tDiag\toil pressure low" + Environment.NewLine, File.ReadAllText(Path.Combine(m_Data, "EventLog.log")));
        }

        [Fact]
        public void SCADAControllerTellsWhichInterfacesTheServerImplements()
        {
            string output;
            // The interfaces switch takes a comma-separated list. Each name is reported by its
            // full type name as implemented or not implemented.
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:CheckImplementationInterfaces", "/interfaces:ISdko2Config2,IDisposable"));
            Assert.Contains("Zenledor.VD_SCADA_Facade_3_1.ISdko2Config2 реализован", output);
            Assert.Contains("System.IDisposable не реализован", output);
        }

        [Fact]
        public void AppSrvGivesTheStatesOfTheShopMachines()
        {
            string output;
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:GetShopState", "/shopID:1"));
            Assert.Contains("Description = Серьёзное", output);
            Assert.Contains("Description = Выбег", output);
        }

        [Fact]
        public void ReportsListShiftReportsAndReportAGeneratorFailure()
        {
            string output;
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:GetShiftReports", "/shopID:1"));
            Assert.Contains("20261212_2000_shift.mht", output);

            // Blanking the report generator path in Config.xml makes report creation fail. The
            // program still exits with 0, prints the not-configured message and reports nothing as
            // created.
            File.WriteAllText(Path.Combine(m_Data, "Config.xml"), File.ReadAllText(Path.Combine(m_Data, "Config.xml"))
                .Replace("../../../Zenledor.ASTDReportsGen/bin/Debug/ASTDReportsGen.exe", ""));
            Assert.Equal(0, Run(out output, "/server:localhost", "/function:CreateAstdReport", "/commandLineParameters:/shop:1"));
            Assert.Contains("Генератор отчётов не настроен", output);
            Assert.DoesNotContain("created", output);
        }

        /// <summary>
        /// Each row gives the expected exit code, a fragment of the message and the switches. No
        /// switches at all prints usage and exits with 1. A missing server, a remote server without
        /// a port, or an unknown function each exit with 2.
        /// </summary>
        [Theory]
        [InlineData(1, "Facade_Diag <параметры>")]
        [InlineData(2, "Не указан сервер для подключения", "/function:GetSystemInfo")]
        [InlineData(2, "Не указан порт для подключения", "/server:scada-remote", "/function:GetSystemInfo")]
        [InlineData(2, "Не указана операция для тестирования", "/server:localhost", "/function:NoSuchFunction")]
        public void ParserErrorsEndWithTheDocumentedExitCode(int exitCode, string message, params string[] args)
        {
            string output;
            Assert.Equal(exitCode, Run(out output, args));
            Assert.Contains(message, output);
        }
    }
}
