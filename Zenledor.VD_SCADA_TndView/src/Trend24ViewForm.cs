using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_TrendView;

namespace Zenledor.VD_SCADA_TndView
{
    /// <summary>
    /// The trend window of the last maxRange (a day): trends of a shop's machines, and the shown
    /// range saved as the server's trend file into the trend files folder.
    /// </summary>
    public class Trend24ViewForm : TrendViewForm
    {
        private const string TREND_FILE_NAME_FORMAT = "tnd24-{0}#{1}_{2:yyyyMMdd_HHmmss}_{3}.dat";

        public Trend24ViewForm(ISdko2Config config, ICfgService cfgService, ITrends trendSrc, ITndViewEvents sink,
                               IPropertiesStorage viewPropsStorage, IPropertiesStorage userPropsStorage, uint shopID,
                               uint machineID, FamilyTypes familyType, uint familyID, TimeSpan maxRange,
                               string trendFilesFolder, string serverName)
            : base(config, cfgService, trendSrc, sink, viewPropsStorage, userPropsStorage, shopID, machineID, familyType, familyID, maxRange)
        {
            m_TrendFilesFolder = trendFilesFolder;
            m_ServerName = serverName;
            Text = string.Format("Trends of the last {0} h, shop {1}, server {2}", maxRange.TotalHours, shopID, serverName);
            AddButton("Save trend file", delegate
            {
                try
                {
                    MessageForm.Show(this, "Saved " + SaveTrendFile(), MessageType.Information);
                }
                catch (Exception error)
                {
                    Sink.OnError(error);
                }
            });
        }

        /// <summary>
        /// Asks the server for the trend file of the chosen machine over the shown range and
        /// writes it into the trend files folder; returns the file's path.
        /// </summary>
        public string SaveTrendFile()
        {
            if (SelectedMachine == null)
                throw new InvalidOperationException("No machine is chosen.");
            uint machineNum = SelectedMachine.LogicNumber;
            var receiver = new AsyncOpResult<IList<byte>>();
            TrendSource.GetTrendsFile(ShopID, machineNum, RangeFrom.ToUniversalTime(), RangeTo.ToUniversalTime(), receiver);
            byte[] file = receiver.Wait().SelectMany(chunk => chunk).ToArray();
            Directory.CreateDirectory(m_TrendFilesFolder);
            string fileName = Path.Combine(m_TrendFilesFolder, string.Format(TREND_FILE_NAME_FORMAT, m_ServerName, ShopID, DateTime.Now, machineNum));
            File.WriteAllBytes(fileName, file);
            return fileName;
        }

        private readonly string m_TrendFilesFolder;
        private readonly string m_ServerName;
    }
}
