/*
 * Main connects a controller and builds a configuration provider on it, then runs three steps in
 * order against that connection: print the configuration tree, report unconfirmed messages per
 * machine, and change one parameter value on the server. The same provider is passed to the first
 * two steps, and all three run inside the using block, so the controller is disposed only after
 * the last one. A failed connection ends the program with code 2 before any step runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_VCSLib;

namespace VCSLibExample
{
    /// <summary>
    /// Does what the visualization client does with 028 over the SCADA server: prints the system
    /// configuration tree, tells which machines have unconfirmed messages, and saves one
    /// parameter value to astd_paramvalues.xml on the server.
    /// Usage: VCSLibExample [shopID tag value] (default: 1 R2 5.5).
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            using (SCADAController controller = new SCADAController(new CultureInfo(1049)))
            {
                // Connect reports failure by returning an exception rather than throwing one; null
                // means connected.
                Exception error = controller.Connect("localhost", 0);
                if (error != null)
                {
                    Console.WriteLine(error.Message);
                    return 2;
                }
                SystemConfigProvider config = new SystemConfigProvider(controller);
                // Server errors from the provider arrive through this event and are only printed,
                // so the tree is still printed from whatever the provider holds.
                config.Error += (sender, e) => Console.WriteLine("Server error: " + e.Error.Message);
                PrintTree(config);
                PrintNonConfirmedMessages(controller, config);
                // All three arguments must be given together; with any other count, all three
                // defaults are used, and a non-numeric shopID makes uint.Parse throw.
                SaveParamValue(controller, args.Length == 3 ? uint.Parse(args[0]) : 1, args.Length == 3 ? args[1] : "R2", args.Length == 3 ? args[2] : "5.5");
            }
            return 0;
        }

        static void PrintTree(ISystemConfig config)
        {
            Console.WriteLine("Company {0}: {1}; plant {2}: {3}", config.CompanyInfo.Id, config.CompanyInfo.Description, config.PlantInfo.Id, config.PlantInfo.Description);
            foreach (IShopConfig shop in config.Shops)
            {
                Console.WriteLine("Shop {0}: {1} (server {2}:{3}), view {4}x{5}, {6} machine row(s)", shop.Id, shop.Description, shop.ServerName, shop.ServerPort,
                    shop.View.RecommendedScreenSize.Key, shop.View.RecommendedScreenSize.Value, shop.View.ShopView.Count);
                foreach (IMachineConfig machine in shop.Machines)
                {
                    Console.WriteLine("  Machine {0}: {1}, model {2}: {3}", machine.Id, machine.Description, machine.Model.Id, machine.Model.Description);
                    foreach (IMachineElementConfig element in machine.Elements)
                    {
                        Console.WriteLine("    Element {0}: {1}", element.Id, element.Description);
                        foreach (IVibroPointConfig point in element.VibroPoints)
                        {
                            Console.WriteLine("      Vibro point {0}: {1}", point.Id, point.Description);
                            foreach (IVibroChannelConfig channel in point.Channels)
                                Console.WriteLine("        Channel {0} {1}: {2}", channel.Direction, channel.Description, Parameters(channel.Parameters));
                        }
                    }
                    foreach (ITachoPointConfig point in machine.TachoPoints)
                        Console.WriteLine("    Tacho point {0}: {1}{2}: {3}", point.Id, point.Description,
                            machine.TachoPointIsVisibleOnShopView(point.Id) ? " (on the shop view)" : "", Parameters(point.Parameters));
                    foreach (IRegimePointConfig point in machine.RegimePoints)
                        Console.WriteLine("    Regime point {0}: {1}: {2}", point.Id, point.Description, Parameters(point.Parameters));
                    foreach (IFamilyConfig family in machine.Families)
                        Console.WriteLine("    Family {0}: {1}: {2}", family.Id, family.Description, Parameters(family.Parameters));
                }
            }
            Console.WriteLine("Handbooks: machine states {0}, regimes {1}, diagnoses {2}, units {3}, message sources {4}",
                config.Handbooks.MachineStates.Count, config.Handbooks.MachineRegimes.Count, config.Handbooks.Diagnoses.Count,
                config.Handbooks.UnitTypes.Count, config.Handbooks["message_source_info"].Count);
            // A null list of machine pages is treated as empty.
            foreach (UserControlPageViewConfig page in config.SingleMachineViewConfig.MachinePageViewsConfig ?? new UserControlPageViewConfig[0])
            {
                // Page settings are always read for shop 1, machine 1, and missing settings print
                // as "-".
                XmlNode settings = config.SingleMachineViewConfig.GetMachinePageViewConfig(1, 1, page.Name);
                Console.WriteLine("Machine page {0} ({1}), shop 1 machine 1: {2}", page.Name, page.ClassFullName, settings == null ? "-" : settings.OuterXml);
            }
            Console.WriteLine("Signal viewer inspections folder: {0}", config.SignalViewConfig == null ? "-" : config.SignalViewConfig.InspectionsFolder);
        }

        /// <summary>
        /// Generic over the parameter type so that vibro channels, tacho, regime and family points
        /// all share one formatter; each parameter shows as description [min..max unit], and an
        /// empty collection gives an empty string.
        /// </summary>
        static string Parameters<TValue>(ISystemItemCollection<long, TValue> parameters) where TValue : IParameterConfig
        {
            return string.Join(", ", parameters.Select(p => p.Description + " [" + p.MinValue + ".." + p.MaxValue + " " + p.UnitType + "]"));
        }

        static void PrintNonConfirmedMessages(SCADAController controller, ISystemConfig config)
        {
            // The cache is a single shared instance, so the journal flag and the event handler set
            // here apply to every user of it.
            ShopNonConfirmedMessagesCache cache = ShopNonConfirmedMessagesCache.Instance;
            cache.ServerError += (sender, e) => Console.WriteLine("Server error: " + e.Error.Message);
            cache.SetMessageJournalIsUsed(true);
            foreach (IShopConfig shop in config.Shops)
            {
                // Each shop is selected, queried after a one-second wait and released before the
                // next one is selected, so only one shop is held at a time.
                cache.SelectShop(controller, shop);
                Thread.Sleep(1000);
                foreach (IMachineConfig machine in shop.Machines)
                    Console.WriteLine("{0}: {1}", machine.Description, cache.ContainsNonConfirmedMessages(machine.Id) ? "unconfirmed messages" : "no unconfirmed messages");
                cache.ReleaseShop();
            }
        }

        static void SaveParamValue(SCADAController controller, uint shopID, string tag, string value)
        {
            Exception error;
            // The error from the editor check is kept and shown only if the parameter is then not
            // found.
            Console.WriteLine("Parameter values editor of shop {0}: {1}", shopID, AstdParamValuesFileAccessor.IsParamValuesEditorEnabledForShop(controller, shopID, out error) ? "on" : "off");
            // The as cast gives null for a result that is not an XmlNode, and that case is
            // reported like a missing tag.
            XmlNode shop = AstdParamValuesFileAccessor.LoadShopXmlNode(controller, shopID) as XmlNode;
            // The path matches the tag either among the shop's own parameters or under any
            // machine, and the first match is taken.
            XmlAttribute valueAttr = shop == null ? null : (XmlAttribute)shop.SelectSingleNode("(params/param|machines/machine/params/param)[@tag='" + tag + "']/@value");
            if (valueAttr == null)
            {
                Console.WriteLine("No value of {0} in shop {1}{2}", tag, shopID, error == null ? "" : ": " + error.Message);
                return;
            }
            Console.WriteLine("{0} = {1}, saving {2}", tag, valueAttr.Value, value);
            valueAttr.Value = value;
            // The changed attribute of the loaded document is what gets sent to the server.
            AstdParamValuesFileAccessor.SaveParamValueToServer(controller, valueAttr);
            // The shop is reloaded so that the value printed is the one read back from the server,
            // not the local edit.
            shop = (XmlNode)AstdParamValuesFileAccessor.LoadShopXmlNode(controller, shopID);
            Console.WriteLine("{0} on the server: {1}", tag, shop.SelectSingleNode("(params/param|machines/machine/params/param)[@tag='" + tag + "']/@value").Value);
        }
    }
}
