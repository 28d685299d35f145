/*
 * Checks the server's message journal through Facade_Diag, on a data folder copy made for each
 * test and deleted in Dispose. Confirming a message must remove it from the non-confirmed list.
 * Each filter switch of GetJournalMessages must narrow the sample journal to a known set of
 * message IDs, and the time range, minimum and maximum time, machine, element and non-confirmed
 * filters are each tried alone.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Zenledor.Tests
{
    /// <summary>The message journal of the server stand-in, through 029 Facade_Diag.</summary>
    [Collection(ServerDataCollection.Name)]
    public class MessageJournalTests : IDisposable
    {
        private readonly ServerDataFolder m_Data = new ServerDataFolder();

        public void Dispose()
        {
            m_Data.Dispose();
        }

        private static string JournalMessageIDs(params string[] filter)
        {
            string output;
            // The filter switches are appended after the fixed server and function switches. The
            // result is each ItemID in the output, in printed order, joined by single spaces, so
            // the expected strings also check the order.
            Assert.Equal(0, ServerDataFolder.RunFacadeDiag(out output, new[] { "/server:localhost", "/function:GetJournalMessages" }.Concat(filter).ToArray()));
            return string.Join(" ", Regex.Matches(output, @"ItemID = (\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void FacadeDiagConfirmsAMessageThatThenLeavesTheNonConfirmedList()
        {
            string output;
            Assert.Equal(0, ServerDataFolder.RunFacadeDiag(out output, "/server:localhost", "/function:GetNonConfirmedJournalMessageIDs", "/shopID:1"));
            Assert.Contains("Message ID: 101", output);

            // Confirmation needs the machine as well as the shop. Afterwards 101 is gone from the
            // list while 104 remains.
            Assert.Equal(0, ServerDataFolder.RunFacadeDiag(out output, "/server:localhost", "/function:ConfirmJournalMessages", "/shopID:1", "/machineID:1", "/messageIDs:101"));
            Assert.Equal(0, ServerDataFolder.RunFacadeDiag(out output, "/server:localhost", "/function:GetNonConfirmedJournalMessageIDs", "/shopID:1"));
            Assert.DoesNotContain("Message ID: 101", output);
            Assert.Contains("Message ID: 104", output);
        }

        [Theory]
        [InlineData("100 101 102 103 104 105 107")]
        [InlineData("100 101 102 103", "/machineID:1")]
        [InlineData("102 103 105", "/elementIDs:Machine,CentrifugalCompressor,ASTD")]
        [InlineData("101 103 104", "/onlyNonConfirmed")]
        [InlineData("101 102 104", "/timeRange:04:00:00")]
        [InlineData("100", "/minTime:2026-11-30 00:00", "/maxTime:2026-12-02 00:00")]
        public void EachFilterCriterionNarrowsTheJournal(string expected, params string[] filter)
        {
            Assert.Equal(expected, JournalMessageIDs(filter));
        }
    }
}
