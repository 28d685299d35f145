using System;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_TrendView;

namespace Zenledor.VD_SCADA_ArcTrendView
{
    /// <summary>
    /// The archive trend window: trends of a shop's machines over any range of at most maxRange.
    /// </summary>
    public class ArcTrendViewForm : TrendViewForm
    {
        public ArcTrendViewForm(ISdko2Config config, ICfgService cfgService, ITrends trendSrc, ITndViewEvents sink,
                                IPropertiesStorage viewPropsStorage, IPropertiesStorage userPropsStorage, uint shopID,
                                uint machineID, FamilyTypes familyType, uint familyID, TimeSpan maxRange)
            : base(config, cfgService, trendSrc, sink, viewPropsStorage, userPropsStorage, shopID, machineID, familyType, familyID, maxRange)
        {
            Text = string.Format("Archive trends, shop {0} (at most {1} days)", shopID, maxRange.TotalDays);
        }
    }
}
