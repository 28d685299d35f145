/*
 * Tests read a configuration tree, a cache of unconfirmed journal messages and shop parameter
 * values through one SCADAController, which the constructor connects to "localhost" on port 0 and
 * Dispose releases. Each test builds a SystemConfigProvider or calls an accessor over that shared
 * controller, then checks the results against known sample values such as ids, descriptions, alarm
 * levels and family lists. The Collection attribute puts the class in ServerDataCollection, so
 * xUnit does not run it in parallel with the other classes in that collection.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_VCSLib;

namespace Zenledor.Tests
{
    /// <summary>028 over the server stand-in's sample data.</summary>
    [Collection(ServerDataCollection.Name)]
    public class VCSLibTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in declaration order, so the ServerDataFolder exists before the
        /// controller is created.
        /// </summary>
        private readonly ServerDataFolder m_Data = new ServerDataFolder();
        private readonly SCADAController m_Controller = new SCADAController(CultureInfo.InvariantCulture);

        public VCSLibTests()
        {
            // The tests treat a null result from Connect as a successful connection, so any error
            // fails the test while the class is being constructed.
            Assert.Null(m_Controller.Connect("localhost", 0));
        }

        public void Dispose()
        {
            // Disposal runs in the reverse of creation order: the controller first, then the data
            // folder.
            m_Controller.Dispose();
            m_Data.Dispose();
        }

        private static XmlAttribute ParamValue(XmlNode shop, string tag)
        {
            // The XPath matches a param with this tag either in the shop's own params or in the
            // params of any machine. SelectSingleNode returns the first match in document order,
            // or null if the tag is missing.
            return (XmlAttribute)shop.SelectSingleNode("(params/param|machines/machine/params/param)[@tag='" + tag + "']/@value");
        }

        [Fact]
        public void TheConfigurationTreeMatchesTheSampleData()
        {
            SystemConfigProvider config = new SystemConfigProvider(m_Controller);
            Assert.Equal("КС Заречная", config.PlantInfo.Description);
            Assert.Equal(new uint[] { 1, 2 }, config.Shops.Select(s => s.Id).ToArray());
            IShopConfig shop;
            Assert.True(config.Shops.TryGetValue(1, out shop));
            Assert.Equal(new uint[] { 1, 2 }, shop.View.ShopView[0].Machines.Select(m => m.Id).ToArray());
            Assert.Equal(ShopViewRowHAlign.Left, shop.View.ShopView[0].HAlign);

            IMachineConfig machine = shop.Machines[0];
            Assert.Equal("ГПА-16 Волна", machine.Model.Description);
            // This is element 1, its first vibro point, and that point's second channel, which the
            // sample data marks as axial.
            IVibroChannelConfig axial = machine.Elements[1].VibroPoints[0].Channels[1];
            Assert.Equal(DirectionTypes.DirectionAxial, axial.Direction);
            IParameterConfig shift = axial.Parameters[0];
            Assert.Equal("Осевой сдвиг ротора", shift.Description);
            Assert.Equal(-400f, shift.Regions.LowAlarmLevel);
            // A level that is not configured reads as null, not as zero.
            Assert.Null(machine.RegimePoints[1].Parameters[0].Regions.HighWarningLevel);
            Assert.Equal(new[] { "Частота вращения силовой турбины", "Температура масла", "Давление на входе нагнетателя" },
                machine.Families[2].Parameters.Select(p => p.Description).ToArray());
            Assert.Equal(11840u, machine.RepairWorkhours.RepairWorkhours.Value.Value);

            Assert.Equal("Критическое", config.Handbooks.MachineStates[2].Description);
            Assert.Equal(4, config.Handbooks["message_source_info"].Count);
            Assert.Equal(new[] { "DPTrend", "DPOscillogram" }, config.SingleMachineViewConfig.MachinePageViewsConfig.Select(p => p.Name).ToArray());
            // Page view attributes come back as strings, so the hours value is compared as "8".
            Assert.Equal("8", config.SingleMachineViewConfig.GetMachinePageViewConfig(1, 1, "DPTrend").Attributes["Hours"].Value);
            Assert.Equal("Data/Inspections", config.SignalViewConfig.InspectionsFolder);
        }

        [Fact]
        public void AServerErrorGivesNullAndTheErrorEvent()
        {
            // This controller is never connected, so every request fails. The provider reports the
            // failure through its Error event and returns null instead of throwing.
            SystemConfigProvider config = new SystemConfigProvider(new SCADAController(CultureInfo.InvariantCulture));
            Exception error = null;
            // The handler must be attached before the property is read, because the error is
            // raised during the read.
            config.Error += (sender, e) => error = e.Error;
            Assert.Null(config.CompanyInfo);
            Assert.IsType<SCADAFacadeException>(error);
        }

        [Fact]
        public void FilteredFamiliesKeepTheFamiliesOfTheFilterByID()
        {
            IMachineConfig machine = new SystemConfigProvider(m_Controller).Shops[0].Machines[0];
            XmlDocument ed = new XmlDocument();
            // The filter lists ids 3, 9 and 1. The machine has no family 9, so the test expects
            // Ids to be 3 then 1, in the filter's order, with First taken from id 3.
            ed.LoadXml("<ed><family id='3'/><family id='9'/><family id='1'/></ed>");
            FilteredFamilies families = new FilteredFamilies(machine.Families, ed.DocumentElement);
            Assert.Equal("Режим", families.First.Description);
            Assert.Equal(new uint[] { 3, 1 }, families.Ids.ToArray());
            Assert.Equal("Вибрация двигателя", families[1].Description);
            // The non-generic enumerator is checked on its own so that it, too, yields only family
            // configs.
            foreach (object family in (System.Collections.IEnumerable)families)
                Assert.IsAssignableFrom<IFamilyConfig>(family);
        }

        [Fact]
        public void MachinesOfOneModelInAShopKeepTheirOwnElements()
        {
            ISystemItemCollection<uint, IMachineConfig> machines = new SystemConfigProvider(m_Controller).Shops[0].Machines;
            // The two machines share one model, yet each element's Machine refers back to its own
            // machine (ids 1 and 2), so elements are not shared between them.
            Assert.Equal(machines[0].Model.Id, machines[1].Model.Id);
            Assert.Equal(1u, machines[0].Elements[0].Machine.Id);
            Assert.Equal(2u, machines[1].Elements[0].Machine.Id);
        }

        [Fact]
        public void TheCacheFindsAnUnconfirmedMessageAndDropsItAfterConfirmation()
        {
            // Instance is a shared singleton, so state set here outlives the test. ReleaseShop in
            // finally clears the shop selection even when an assertion fails.
            ShopNonConfirmedMessagesCache cache = ShopNonConfirmedMessagesCache.Instance;
            cache.SetMessageJournalIsUsed(true);
            cache.SelectShop(m_Controller, new SystemConfigProvider(m_Controller).Shops[0]);
            try
            {
                Assert.True(cache.ContainsNonConfirmedMessages(1));
                // After confirmation the cache changes later, not at once. The loop polls up to 50
                // times at 100 ms intervals, about 5 s, before the final check.
                m_Controller.ConfirmJournalMessage(1, 1, 101);
                for (int i = 0; i < 50 && cache.ContainsNonConfirmedMessages(1); i++)
                    Thread.Sleep(100);
                Assert.False(cache.ContainsNonConfirmedMessages(1));
                // Key 2 still reports an unconfirmed message, so confirming one message does not
                // clear the others.
                Assert.True(cache.ContainsNonConfirmedMessages(2));
            }
            finally
            {
                cache.ReleaseShop();
            }
        }

        [Fact]
        public void ASavedParameterValueReadsBack()
        {
            XmlNode shop = (XmlNode)AstdParamValuesFileAccessor.LoadShopXmlNode(m_Controller, 1);
            // The attribute is edited in the loaded node and saved by itself; a null result means
            // the save succeeded. A fresh load then shows 4950, proving the value reached the
            // server and was not only changed in memory.
            ParamValue(shop, "T1").Value = "4950";
            Assert.Null(AstdParamValuesFileAccessor.SaveParamValueToServer(m_Controller, ParamValue(shop, "T1")));
            Assert.Equal("4950", ParamValue((XmlNode)AstdParamValuesFileAccessor.LoadShopXmlNode(m_Controller, 1), "T1").Value);

            Exception error;
            // Shop 1 allows the editor and shop 2 does not. The null error after the shop 2 call
            // shows that a refusal is a plain false result, not a failure.
            Assert.True(AstdParamValuesFileAccessor.IsParamValuesEditorEnabledForShop(m_Controller, 1, out error));
            Assert.False(AstdParamValuesFileAccessor.IsParamValuesEditorEnabledForShop(m_Controller, 2, out error));
            Assert.Null(error);
        }
    }
}
