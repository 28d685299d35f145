/*
 * Builds a lazily loaded tree of read-only configuration objects over a SCADA server: company and
 * plant, shops, machines and their models, elements, vibration, tacho and regime points, channels,
 * parameters, handbooks and view settings. Every server request goes through one shared
 * ScadaControllerProxy, which turns a SCADAFacadeException into a null (or zero) result and raises
 * the Error event instead of throwing. Each node fetches its children on first read under
 * double-checked locking and keeps them; where a load yields null, the field stays null, so the
 * next read asks the server again. For each machine, a ParametersCache shares one parameter object
 * per tag among families, points and channels, and attaches device maps found by decoding the tag.
 * Two XML files are read as well: vcs_servers.xml under the install's config root, for tacho point
 * visibility and the signal view folder, and a view file fetched from the server for
 * single-machine page views.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Quatemex.ASTD2.Sdko2PathesLib;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.TagConversionUtilsLib;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_VCSLib
{
	/// <summary>
	/// Root of the configuration tree. It owns the single proxy that every nested provider
	/// receives. CompanyInfo, PlantInfo and Shops share one fetched system-info object, so the
	/// server is asked for it once when that call succeeds.
	/// </summary>
	public sealed class SystemConfigProvider: ISystemConfig
	{
		#region Constants

			/// <summary>
			/// File name joined to ScadaInstallInfoProvider.Info.Pathes.RootCfg. LoadShopsConfig
			/// and SignalViewConfigProvider each load their own copy of this file.
			/// </summary>
			private const string VCS_SERVERS_FILE_NAME = "vcs_servers.xml";

		#endregion Constants

		#region Fields

			/// <summary>
			/// Shared item returned for a null node description, with id 0 and an empty
			/// description. Because it is not null, the lazy getters cache it instead of fetching
			/// again on every read.
			/// </summary>
			private static readonly ISystemItem<uint> EmptyNodeItem = new SystemItem<uint>(0, "");

			/// <summary>
			/// Guards the one-time fetch of m_SystemInfo. The three getters that need it each take
			/// their own lock first and this one second, always in that order, so the nesting does
			/// not deadlock among them.
			/// </summary>
			private readonly object m_SystemInfoLock = new object();
			private readonly object m_PlantInfoLock = new object();
			private readonly object m_CompanyInfoLock = new object();
			private readonly object m_ShopsLock = new object();
			private readonly object m_SignalViewLock = new object();
			
			/// <summary>
			/// Single proxy handed to every nested provider; all server calls and all error reports
			/// pass through it.
			/// </summary>
			private readonly ScadaControllerProxy m_SystemController;
			private readonly ISystemHandbooks m_Handbooks;
			private readonly ISingleMachineViewConfig m_SingleMachineViewConfig;
			/// <summary>
			/// Not readonly: it is set on the first successful read of SignalViewConfig.
			/// </summary>
			private ISignalViewConfig m_SignalViewConfig;
			
			/// <summary>
			/// Raw system description fetched once; null until a fetch succeeds. CompanyInfo,
			/// PlantInfo and LoadShopsConfig read it.
			/// </summary>
			private Sdko2SystemInfoDO m_SystemInfo;
			private ISystemItem<uint> m_PlantInfo;
			private ISystemItem<uint> m_CompanyInfo;
			private ISystemItemCollection<uint, IShopConfig> m_ShopsConfig;
		
		#endregion Fields

		#region ISystemConfig Members

			/// <summary>
			/// Fetches system info if no getter has done so yet, then wraps its company node. If
			/// the fetch failed, the proxy has already raised Error and returned null.
			/// m_CompanyInfo then stays null, null is returned, and the next read tries the server
			/// again.
			/// </summary>
			public ISystemItem<uint> CompanyInfo
			{
				get 
				{ 
					if (m_CompanyInfo == null)
					{
						lock (m_CompanyInfoLock)
						{
							if (m_CompanyInfo == null)
							{
								// This lock is nested because PlantInfo or Shops may fill
								// m_SystemInfo on another thread, so the fetch itself is guarded
								// apart from this property's own cache.
								lock (m_SystemInfoLock)
								{
									if (m_SystemInfo == null)
									{
										m_SystemInfo = m_SystemController.GetSystemInfo();
									}
								}
								
								// Convert from Sdko2PlantInfoDO class to ISystemItem interface
								if (m_SystemInfo != null)
								{
									// A null CompanyInfo inside the system info gives
									// EmptyNodeItem rather than null, so the result is cached and
									// not refetched.
									m_CompanyInfo = NodeDescriptionToSystemItem(m_SystemInfo.CompanyInfo);
								}
							}
						}
					}
                
					return m_CompanyInfo;
				}
			}

			/// <summary>
			/// Same pattern as CompanyInfo, reading the plant node from the shared system info.
			/// </summary>
			public ISystemItem<uint> PlantInfo
			{
				get 
				{ 
					if (m_PlantInfo == null)
					{
						lock (m_PlantInfoLock)
						{
							if (m_PlantInfo == null)
							{
								lock (m_SystemInfoLock)
								{
									if (m_SystemInfo == null)
									{
										m_SystemInfo = m_SystemController.GetSystemInfo();
									}
								}
								
								// Convert from Sdko2PlantInfoDO class to ISystemItem interface
								if (m_SystemInfo != null)
								{
									m_PlantInfo = NodeDescriptionToSystemItem(m_SystemInfo.PlantInfo);
								}
							}
						}
					}
                
					return m_PlantInfo;
				}
			}

			/// <summary>
			/// Unlike the two node getters, this calls LoadShopsConfig even after a failed fetch.
			/// That method returns null then, so the field stays unset and the next read retries.
			/// Exceptions from reading vcs_servers.xml are not caught here and reach the caller.
			/// </summary>
			public ISystemItemCollection<uint, IShopConfig> Shops
			{
				get 
				{ 
					if (m_ShopsConfig == null)
					{
						lock (m_ShopsLock)
						{
							if (m_ShopsConfig == null)
							{
								lock (m_SystemInfoLock)
								{
									if (m_SystemInfo == null)
									{
										m_SystemInfo = m_SystemController.GetSystemInfo();
									}
								}
								
								// Convert from Sdko2ShopDO classes to IShopConfig classes
								m_ShopsConfig = LoadShopsConfig();
							}
						}
					}
                
					return m_ShopsConfig;
				}
			}

			public ISystemHandbooks Handbooks
			{
				get { return m_Handbooks; }
			}

			public ISingleMachineViewConfig SingleMachineViewConfig
			{
				get 
				{
					return m_SingleMachineViewConfig; 
				}
			}

			/// <summary>
			/// Builds the provider on first read. Any exception from its constructor, such as a
			/// missing file or a missing Dir attribute, goes to OnSystemConfigError instead of
			/// being thrown. The property then returns null, and the next read tries again.
			/// </summary>
			public ISignalViewConfig SignalViewConfig
			{
				get 
				{
					if (m_SignalViewConfig == null)
					{
						lock (m_SignalViewLock)
						{
							if (m_SignalViewConfig == null)
							{
								try
								{
									m_SignalViewConfig = new SignalViewConfigProvider();
								}
								catch (Exception ex)
								{
									m_SystemController.OnSystemConfigError(ex);
								}
							}
						}
					}
                
					return m_SignalViewConfig;
				}
			}

			/// <summary>
			/// Subscriptions go straight to the proxy's delegate, so handlers receive the proxy as
			/// sender, not this object. Errors from every nested provider reach the same handlers.
			/// </summary>
			public event ServerErrorEventHandler Error
			{
				add
				{
					m_SystemController.Error += value; 
				}
				remove
				{
					m_SystemController.Error -= value; 
				}
			}

		#endregion ISystemConfig Members

		#region Constructors

			/// <summary>
			/// The shared proxy is created first because the handbook and single-machine view
			/// providers need it. Both providers are built now but fetch nothing until their
			/// members are read; company, plant, shops and signal view wait for first access.
			/// </summary>
			public SystemConfigProvider(SCADAController scadaController)
			{
				m_SystemController = new ScadaControllerProxy(scadaController);
				m_Handbooks = new SystemHandbooksProvider(m_SystemController);
				m_SingleMachineViewConfig = new SingleMachineViewConfigProvider(m_SystemController);
			}

		#endregion Constructors

		#region Private Methods

			/// <summary>
			/// Maps a node description to an immutable SystemItem keyed by its ID.
			/// ShopConfigProvider also uses it for each shop's id and name.
			/// </summary>
			private static ISystemItem<uint> NodeDescriptionToSystemItem(NodeDescription desc)
			{
				if (desc == null)
				{
					return EmptyNodeItem;
				}

				return new SystemItem<uint>(desc.ID, desc.Description);
			}

			/// <summary>
			/// Called by Shops under its lock after the system-info fetch. Returns null when the
			/// system info or its shop list is missing. Otherwise it loads vcs_servers.xml once and
			/// hands the same document to every shop, whose machines later query it for tacho point
			/// visibility.
			/// </summary>
			private ISystemItemCollection<uint, IShopConfig> LoadShopsConfig()
			{
				if (m_SystemInfo == null)
				{
					return null;
				}

				if (m_SystemInfo.Shops == null)
				{
					return null;
				}
								
				int shopsCount = m_SystemInfo.Shops.Count;
				List<IShopConfig> shops = new List<IShopConfig>(shopsCount);

				string filePath = Path.Combine(ScadaInstallInfoProvider.Info.Pathes.RootCfg, VCS_SERVERS_FILE_NAME);
				XmlDocument xmlConfig = new XmlDocument();
				// With no resolver, the loader does not fetch external resources that the file
				// might reference.
				xmlConfig.XmlResolver = null;
				// Throws if the file is missing or malformed; Shops does not catch this.
				xmlConfig.Load(filePath);

				for (int i = 0; i < shopsCount; i++)
				{
					// Passing this gives each shop a back reference to the system config. Shop ids
					// come from the node descriptions, so two shops with the same ID make the
					// collection constructor throw on the duplicate key.
					shops.Add(new ShopConfigProvider(this, m_SystemInfo.Shops[i], m_SystemController, xmlConfig));
				}

				return new SystemItemCollection<uint, IShopConfig>(shops);
			}

		#endregion Private Methods

		#region Private Classes

			#region class FamilyConfigProvider

				/// <summary>
				/// Wraps one family of a machine model. Its parameters come from the machine's
				/// shared ParametersCache, so a tag that also appears under a point resolves to the
				/// same object.
				/// </summary>
				private sealed class FamilyConfigProvider: IFamilyConfig
				{
					#region Fields
				
						private readonly object m_ParametersLock = new object();

						private readonly Sdko2FamilyDO m_Family;
						private readonly ParametersCache m_ParametersCache;

						private ISystemItemCollection<long, IParameterConfig> m_ParametersConfig;

					#endregion Fields

					#region IFamilyConfig Members

						public uint Id
						{
							get { return m_Family.ID; }
						}

						public string Description
						{
							get { return m_Family.Description; }
						}

						public ISystemItemCollection<long, IParameterConfig> Parameters
						{
							get 
							{
								if (m_ParametersConfig == null)
								{
									lock (m_ParametersLock)
									{
										// Convert from Sdko2ParameterDO classes to IParameterConfig classes
										if (m_ParametersConfig == null)
										{
											// The family's tag list goes through GetParameters,
											// which serves cached tags and asks the server for the
											// rest in one call. If that returns null (a null tag
											// list or a failed request), the collection
											// constructor builds an empty collection, and that
											// empty result is kept for later reads.
											m_ParametersConfig = new SystemItemCollection<long, IParameterConfig>(m_ParametersCache.GetParameters(m_Family.Parameters));
										}
									}
								}
                        
								return m_ParametersConfig;
							}
						}

					#endregion IFamilyConfig Members

					#region Constructors
				
						public FamilyConfigProvider(Sdko2FamilyDO family, ParametersCache parametersCache)
						{
							m_Family = family;
							m_ParametersCache = parametersCache;
						}

					#endregion Constructors
				}

			#endregion class FamilyConfigProvider

			#region class MachineConfigProvider

				/// <summary>
				/// Joins a machine's own data (number, name, devices, readiness, repair hours) with
				/// its MachineModelConfigProvider, which handles elements, points, families,
				/// parameters and view settings. Its Id is the machine's LogicNumber, the key under
				/// which the shop's Machines collection holds it.
				/// </summary>
				private sealed class MachineConfigProvider: IMachineConfig 
				{
					#region Constants

						private const string TACHO_POINT_XPATH_FORMAT = "root/Plant/Shop[@id = {0}]/Machine[@num = {1}]/tacho_points/point[@num = {2}]";

					#endregion Constants

					#region Fields
				
						private readonly object m_RepairWorkhoursLock = new object();

						private readonly ScadaControllerProxy m_SystemController;
						private readonly Sdko2MachineDO m_Machine;
						private readonly MachineModelConfigProvider m_MachineModel;
						private IMachineRepairWorkhoursConfig m_RepairWorkhours;
						/// <summary>
						/// Tacho point numbers listed for this machine in vcs_servers.xml; filled
						/// once by the constructor and never changed afterwards.
						/// </summary>
						private readonly List<uint> m_ShopViewVisibleTachoPoints;
						private readonly IShopConfig m_Shop;

					#endregion Fields

					#region IMachineConfig Members

						public uint Id
						{
							get	{ return m_Machine.LogicNumber; }
						}

						public string Description
						{
							get { return m_Machine.Description; }
						}

						public ISystemItem<uint> Model
						{
							get { return m_MachineModel; }
						}
						
						public ISystemItemCollection<uint, IMachineElementConfig> Elements
						{
							get { return m_MachineModel.Elements; }
						}

						public ISystemItemCollection<uint, ITachoPointConfig> TachoPoints
						{
							get	{ return m_MachineModel.TachoPoints; }
						}

						public ISystemItemCollection<uint, IRegimePointConfig> RegimePoints
						{
							get	{ return m_MachineModel.RegimePoints; }
						}

						public ISystemItemCollection<uint, IFamilyConfig> Families
						{
							get	{ return m_MachineModel.Families; }
						}

						/// <summary>
						/// Delegates to the model, which resolves a single tag through the
						/// per-machine ParametersCache and may ask the server for it.
						/// </summary>
						public IParameterConfig GetParameter(long parameterId)
						{
							return m_MachineModel.GetParameter(parameterId);
						}

						public IMachineViewConfig View
						{
							get	{ return m_MachineModel; }
						}

						/// <summary>
						/// Loaded once on first read. If the server returns nothing, the field
						/// stays null and the next read asks again.
						/// </summary>
						public IMachineRepairWorkhoursConfig RepairWorkhours
						{
							get
							{
								if (m_RepairWorkhours == null)
								{
									lock (m_RepairWorkhoursLock)
									{
										if (m_RepairWorkhours == null)
										{
											m_RepairWorkhours = LoadMachineRepairWorkhours();
										}
									}
								}

								return m_RepairWorkhours;
							}
						}

						public IDictionary<uint, Sdko2DeviceModelDO> Devices
						{
							get { return m_Machine.Devices; }
						}

						public IList<Sdko2DeviceReadinessDO> Readiness
						{
							get { return m_Machine.MachineModel.DeviceReadiness; }
						}

						/// <summary>
						/// An empty list means the file names no point for this machine, and then
						/// every point is shown; otherwise only listed points are shown. Example:
						/// with {1, 3} listed, point 3 gives true and point 2 gives false; with
						/// nothing listed, both give true.
						/// </summary>
						public bool TachoPointIsVisibleOnShopView(uint tachoPointNum)
						{
							if (m_ShopViewVisibleTachoPoints.Count <= 0)
							{
								return true;
							}

							return m_ShopViewVisibleTachoPoints.Contains(tachoPointNum);
						}

						/// <summary>
						/// Queries by shop id and machine number, so m_Shop must already be set,
						/// which the constructor does first.
						/// </summary>
						private IMachineRepairWorkhoursConfig LoadMachineRepairWorkhours()
						{
							Sdko2RepairWorkhoursDO repairWorkhours = m_SystemController.GetMachineWorkhours(m_Shop.Id, m_Machine.LogicNumber);
							if (repairWorkhours == null)
							{
								return null;
							}

							return new MachineRepairWorkhoursConfigProvider(repairWorkhours);
						}

						public IShopConfig Shop
						{
							get { return m_Shop; }
						}

					#endregion IMachineConfig Members

					#region Constructors

						/// <summary>
						/// Collects the visible tacho points. Reading TachoPoints triggers the
						/// model's lazy load, which is a server request; if that yields null, the
						/// list stays empty and every point counts as visible. The fields must be
						/// assigned before that read, because the property goes through
						/// m_MachineModel and the XPath uses m_Shop.Id.
						/// </summary>
						public MachineConfigProvider(IShopConfig shop, Sdko2MachineDO machine, MachineModelConfigProvider machineModel, ScadaControllerProxy scadaController, XmlNode xmlConfigNode)
						{
							m_Shop = shop;
							m_Machine = machine;
							m_MachineModel = machineModel;
							m_SystemController = scadaController;
							m_ShopViewVisibleTachoPoints = new List<uint>();

							string xPath = null;
							XmlNodeList xmlNodes = null;

							ISystemItemCollection<uint, ITachoPointConfig> tachoPoints = TachoPoints;
							if (tachoPoints != null)
								foreach(uint tachoPointNum in tachoPoints.Ids) 
								{
									xPath = string.Format(TACHO_POINT_XPATH_FORMAT, m_Shop.Id, machine.LogicNumber, tachoPointNum);
								
									// Only whether a matching node exists matters; its contents
									// are not read.
									xmlNodes = xmlConfigNode.SelectNodes(xPath);
									if (xmlNodes.Count > 0)
									{
										m_ShopViewVisibleTachoPoints.Add(tachoPointNum);
									}
								}
						}

					#endregion Constructors
				}
			
			#endregion class MachineConfigProvider

			#region class MachineModelConfigProvider

				/// <summary>
				/// Serves both as the machine's model item (model ID and description) and as its
				/// view config. Despite the name, there is one instance per machine. Server
				/// requests use m_Shop.Id and m_MachineId, and the ParametersCache it creates is
				/// bound to that machine. Every collection is built on first read under its own
				/// lock.
				/// </summary>
				private sealed class MachineModelConfigProvider: ISystemItem<uint>, IMachineViewConfig
				{
					#region Classes

						/// <summary>
						/// Adapts one machine-view parameter. Its id comes from the pair key's
						/// TagID, not from the data object.
						/// </summary>
						private class MachineViewParameterProvider : IMachineViewParameter
						{
							#region Fields

								private readonly long m_Id;
								private readonly Sdko2MachineViewParameterDO m_MachineViewParamDO;

							#endregion Fields

							#region IMachineViewParameter Members

								public string HandbookName
								{
									get { return m_MachineViewParamDO.HandbookName; }
								}

								public bool ShowName
								{
									get { return m_MachineViewParamDO.ShowName; }
								}

								public bool ShowUnitType
								{
									get { return m_MachineViewParamDO.ShowUnitType; }
								}

								public uint RowCount
								{
									get { return m_MachineViewParamDO.RowCount; }
								}

							#endregion IMachineViewParameter Members

							#region ISystemItem<long> Members

								public long Id
								{
									get { return m_Id;}
								}

								public string Description
								{
									get { return m_MachineViewParamDO.Name; }
								}

							#endregion ISystemItem<long> Members

							#region Constructors

								public MachineViewParameterProvider(long id, Sdko2MachineViewParameterDO machineViewParamDO)
								{
									m_Id = id;
									m_MachineViewParamDO = machineViewParamDO;
								}

							#endregion Constructors
						}
					
						/// <summary>
						/// Named group of view parameters, with a position id assigned by
						/// LoadShopViewParameterGroups.
						/// </summary>
						private class MachineViewParameterGroupProvider : IMachineViewParameterGroupConfig
						{
							#region Fields

								private readonly Sdko2MachineViewParameterGroupDO m_GroupView;
								private readonly int m_Id;
							
							#endregion Fields

							#region IMachineViewParameterGroupConfig Members

								public ISystemItemCollection<long, IMachineViewParameter> Parameters
								{
									// Builds a new collection with new wrappers on every read;
									// nothing is cached in this class. Returns null when the group
									// has no parameter set.
									get { return GetMachineViewParameterCollection(m_GroupView.Parameters); }
								}

								public int Id
								{
									get { return m_Id; }
								}

								public string Description
								{
									get { return m_GroupView.Name; }
								}

							#endregion IMachineViewParameterGroupConfig Members

							#region Constructors

								public MachineViewParameterGroupProvider(int id, Sdko2MachineViewParameterGroupDO groupView)
								{
									m_Id = id;
									m_GroupView = groupView;
								}

							#endregion Constructors
						}
					
						/// <summary>
						/// Unnamed group whose Id is always 0, wrapping a collection that is
						/// already built. It holds the first-screen alias set and the scheme
						/// parameter set.
						/// </summary>
						private class MachineViewSipmpleParameterGroupProvider : IMachineViewParameterGroupConfig
						{
							#region Fields
								
								private readonly ISystemItemCollection<long, IMachineViewParameter> m_Parameters;
							
							#endregion Fields

							#region IMachineViewParameterGroupConfig Members

								public ISystemItemCollection<long, IMachineViewParameter> Parameters
								{
									get { return m_Parameters; }
								}

								public int Id
								{
									get { return 0; }
								}

								public string Description
								{
									get { return string.Empty; }
								}

							#endregion IMachineViewParameterGroupConfig Members

							#region Constructors

								public MachineViewSipmpleParameterGroupProvider(ISystemItemCollection<long, IMachineViewParameter> parameters)
								{
									m_Parameters = parameters;
								}

							#endregion Constructors
						}

					#endregion Classes

					#region Fields

						private readonly object m_ElementsLock = new object();
						private readonly object m_FamiliesLock = new object();
						private readonly object m_TachoPointsLock = new object();
						private readonly object m_RegimePointsLock = new object();						
						private readonly object m_ShopViewParametersAliasLock = new object();
						private readonly object m_SchemeViewLock = new object();
						private readonly object m_ShopViewParameterTopGroupLock = new object();
						private readonly object m_ShopViewParameterBottomGroupLock = new object();
						private readonly object m_MnemonicSchemeLock = new object();
						
						private readonly ScadaControllerProxy m_SystemController;
						private readonly Sdko2MachineModelDO m_MachineModel;
						private readonly ParametersCache m_ParametersCache;
						private ISystemItemCollection<uint, IMachineElementConfig> m_ElementsConfig;
						private ISystemItemCollection<uint, IFamilyConfig> m_FamiliesConfig;
						private ISystemItemCollection<uint, ITachoPointConfig> m_TachoPointsConfig;
						private ISystemItemCollection<uint, IRegimePointConfig> m_RegimePointsConfig;
						private IMachineViewParameterGroupConfig m_ShopViewParametersAliasConfig;
						private IMachineViewParameterGroupConfig m_SchemeView;
						private ISystemItemCollection<int, IMachineViewParameterGroupConfig> m_ShopViewParameterTopGroups;
						private ISystemItemCollection<int, IMachineViewParameterGroupConfig> m_ShopViewParameterBottomGroups;
						/// <summary>
						/// Raw scheme bytes from the server; null until a fetch returns data.
						/// </summary>
						private byte[] m_MnemonicScheme;
						private readonly IShopConfig m_Shop;
						/// <summary>
						/// Machine LogicNumber this instance serves. It is used with m_Shop.Id in
						/// each per-machine request, and in LoadElementsConfig to find the owning
						/// machine.
						/// </summary>
						private readonly uint m_MachineId;

					#endregion Fields

					#region ISystemItem<uint> Members

						public uint Id
						{
							get { return m_MachineModel.ID; }
						}

						public string Description
						{
							get { return m_MachineModel.Description; }
						}

					#endregion ISystemItem<uint> Members

					#region IMachineViewConfig Members

						public ISystemItemCollection<uint, IMachineElementConfig> Elements
						{
							get
							{
								if (m_ElementsConfig == null)
								{
									lock (m_ElementsLock)
									{
										if (m_ElementsConfig == null)
										{
											m_ElementsConfig = LoadElementsConfig();
										}
									}
								}

								return m_ElementsConfig;
							}
						}

						public ISystemItemCollection<uint, ITachoPointConfig> TachoPoints
						{
							get
							{
								if (m_TachoPointsConfig == null)
								{
									lock (m_TachoPointsLock)
									{
										if (m_TachoPointsConfig == null)
										{
											m_TachoPointsConfig = LoadTachoPointsConfig();
										}
									}
								}

								return m_TachoPointsConfig;
							}
						}

						public ISystemItemCollection<uint, IRegimePointConfig> RegimePoints
						{
							get
							{
								if (m_RegimePointsConfig == null)
								{
									lock (m_RegimePointsLock)
									{
										if (m_RegimePointsConfig == null)
										{
											m_RegimePointsConfig = LoadRegimePointsConfig();
										}
									}
								}

								return m_RegimePointsConfig;
							}
						}

						public ISystemItemCollection<uint, IFamilyConfig> Families
						{
							get
							{
								if (m_FamiliesConfig == null)
								{
									lock (m_FamiliesLock)
									{
										// Convert from Sdko2FamilyDO classes to IFamilyConfig classes
										if (m_FamiliesConfig == null)
										{
											m_FamiliesConfig = LoadFamiliesConfig();
										}
									}
								}
                        
								return m_FamiliesConfig;
							}
						}

						public IParameterConfig GetParameter(long parameterId)
						{
							// Wraps the id in a Tag1 and goes through the cache indexer. A cached
							// tag costs nothing and an unknown one costs a server request. Null
							// comes back if the server does not answer with exactly one parameter.
							return m_ParametersCache[new Tag1(parameterId)];
						}

						public bool ShowMachineElements
						{
							get { return m_MachineModel.MachineView.ShowElements; }
						}

						public bool ShowRepairWorkhours
						{
							get {  return m_MachineModel.MachineView.ShowRepairWorkhours; }
						}

						public bool ShowMachineRegime
						{
							get { return m_MachineModel.MachineView.ShowMachineRegime; }
						}

						public bool ShowTachoParameters
						{
							get { return m_MachineModel.MachineView.ShowTachoParameters; }
						}

						public bool ShowSdkoState
						{
							get { return m_MachineModel.MachineView.ShowSdkoState; }
						}

						public bool ShowMachineState
						{
							get { return m_MachineModel.MachineView.ShowMachineState; }
						}

						/// <summary>
						/// Built from FirstScreenParameters. It is null when the view or that list
						/// is absent, and in that case each read tries again.
						/// </summary>
						public IMachineViewParameterGroupConfig ShopViewParametersAlias
						{
							get
							{
								if (m_ShopViewParametersAliasConfig == null)
								{
									lock (m_ShopViewParametersAliasLock)
									{
										if (m_ShopViewParametersAliasConfig == null)
										{
											m_ShopViewParametersAliasConfig = LoadShopViewParameterAliases();
										}
									}
								}

								return m_ShopViewParametersAliasConfig;
							}
						}

						/// <summary>
						/// Only a Sdko2MachineViewDO2 view carries scheme parameters; for other
						/// view types this property stays null.
						/// </summary>
						public IMachineViewParameterGroupConfig SchemeView
						{
							get
							{
								if (m_SchemeView == null)
								{
									lock (m_SchemeViewLock)
									{
										if (m_SchemeView == null)
										{
											m_SchemeView = LoadSchemeViewParameters();
										}
									}
								}

								return m_SchemeView;
							}
						}

						/// <summary>
						/// Top and bottom groups use separate fields and locks but the same loader,
						/// and each gets ids 0, 1, 2 and so on in list order.
						/// </summary>
						public ISystemItemCollection<int, IMachineViewParameterGroupConfig> ShopViewParameterTopGroups
						{
							get 
							{
								if (m_ShopViewParameterTopGroups == null)
								{
									lock (m_ShopViewParameterTopGroupLock)
									{
										if (m_ShopViewParameterTopGroups == null)
										{
											m_ShopViewParameterTopGroups = LoadShopViewParameterGroups(m_MachineModel.MachineView.FirstScreenParameterTopGroups);
										}
									}
								}

								return m_ShopViewParameterTopGroups;
							}
						}

						public ISystemItemCollection<int, IMachineViewParameterGroupConfig> ShopViewParameterBottomGroups
						{
							get 
							{
								if (m_ShopViewParameterBottomGroups == null)
								{
									lock (m_ShopViewParameterBottomGroupLock)
									{
										if (m_ShopViewParameterBottomGroups == null)
										{
											m_ShopViewParameterBottomGroups = LoadShopViewParameterGroups(m_MachineModel.MachineView.FirstScreenParameterBottomGroups);
										}
									}
								}

								return m_ShopViewParameterBottomGroups;
							}
						}

						/// <summary>
						/// Requested by model ID rather than by shop and machine, unlike the other
						/// loaders of this class; a null answer leaves the field unset for a retry.
						/// </summary>
						public byte[] MnemonicScheme
						{
							get
							{
								if (m_MnemonicScheme == null)
								{
									lock(m_MnemonicSchemeLock)
									{
										if (m_MnemonicScheme == null)
										{
											m_MnemonicScheme = LoadMnemonicScheme();
										}
									}
								}

								return m_MnemonicScheme;
							}
						}

						/// <summary>
						/// Returns null for a null list, so callers can tell an absent list from an
						/// empty one. Duplicate TagIDs among the pairs make the collection
						/// constructor throw.
						/// </summary>
						private static ISystemItemCollection<long, IMachineViewParameter> GetMachineViewParameterCollection(IEnumerable<KeyValuePair<Tag1, Sdko2MachineViewParameterDO>> parameters)
						{
							if (parameters == null)
							{
								return null;
							}

							return new SystemItemCollection<long, IMachineViewParameter>(GetMachineViewParameters(parameters));
						}

						/// <summary>
						/// Lazy iterator; wrappers are created as the collection constructor
						/// enumerates it.
						/// </summary>
						private static IEnumerable<IMachineViewParameter> GetMachineViewParameters(IEnumerable<KeyValuePair<Tag1, Sdko2MachineViewParameterDO>> parameters)
						{
							foreach (KeyValuePair<Tag1, Sdko2MachineViewParameterDO> parameter in parameters)
							{
								yield return new MachineViewParameterProvider(parameter.Key.TagID, parameter.Value);
							}
						}

						/// <summary>
						/// Numbers the groups by enumeration order: three groups get ids 0, 1 and
						/// 2. A null list gives null, so the getter stays unset and retries.
						/// </summary>
						private static ISystemItemCollection<int, IMachineViewParameterGroupConfig> LoadShopViewParameterGroups(ICollection<Sdko2MachineViewParameterGroupDO> groups)
						{
							if (groups == null)
							{
								return null;
							}

							List<IMachineViewParameterGroupConfig> result = new List<IMachineViewParameterGroupConfig>(groups.Count);
							int i = 0;

							foreach (Sdko2MachineViewParameterGroupDO group in groups)
							{
								result.Add(new MachineViewParameterGroupProvider(i++, group));
							}

							return new SystemItemCollection<int, IMachineViewParameterGroupConfig>(result);
						}

						private IMachineViewParameterGroupConfig LoadShopViewParameterAliases()
						{
							if (m_MachineModel.MachineView == null)
							{
								return null;
							}

							if (m_MachineModel.MachineView.FirstScreenParameters == null)
							{
								return null;
							}

							ISystemItemCollection<long, IMachineViewParameter> parameters = GetMachineViewParameterCollection(m_MachineModel.MachineView.FirstScreenParameters);
							return new MachineViewSipmpleParameterGroupProvider(parameters);
						}

						private IMachineViewParameterGroupConfig LoadSchemeViewParameters()
						{
							if (m_MachineModel.MachineView == null)
							{
								return null;
							}

							Sdko2MachineViewDO2 machineView2 = m_MachineModel.MachineView as Sdko2MachineViewDO2;
							if (machineView2 == null || machineView2.SchemeParameters == null)
							{
								return null;
							}

							ISystemItemCollection<long, IMachineViewParameter> parameters = GetMachineViewParameterCollection(machineView2.SchemeParameters);
							return new MachineViewSipmpleParameterGroupProvider(parameters);
						}

						/// <summary>
						/// Each element needs the IMachineConfig that owns this model, so that its
						/// vibro points can use Shop.Id and Machine.Id. That object is looked up in
						/// the shop's Machines by m_MachineId, and reading Machines may trigger the
						/// shop's own lazy load. If the machine is not found, an ArgumentException
						/// leaves the Elements getter and the field stays null.
						/// </summary>
						private ISystemItemCollection<uint, IMachineElementConfig> LoadElementsConfig()
						{
							if(m_MachineModel.Elements == null)
							{
								return null;
							}

							int elementsCount = m_MachineModel.Elements.Count;
							List<IMachineElementConfig> elements = new List<IMachineElementConfig>(elementsCount);

							IMachineConfig machine = null;
							if (!m_Shop.Machines.TryGetValue(m_MachineId, out machine))
							{
								throw new ArgumentException("m_MachineId");
							}

							for(int i = 0; i < elementsCount; i++)
							{
								elements.Add(new MachineElementConfigProvider(machine, m_MachineModel.Elements[i], m_ParametersCache, m_SystemController));
							}
						
							return new SystemItemCollection<uint, IMachineElementConfig>(elements);
						}

						/// <summary>
						/// Returns null after a failed request. Otherwise each point is wrapped
						/// with the shared cache, so its parameters join the machine-wide pool.
						/// </summary>
						private ISystemItemCollection<uint, ITachoPointConfig> LoadTachoPointsConfig()
						{
							Sdko2TachoPointDO[] result = m_SystemController.GetMachineTachoPoints(m_Shop.Id, m_MachineId);
							if (result == null)
							{
								return null;
							}

							int tachoPointsCount = result.Length;
							List<ITachoPointConfig> tachoPoints = new List<ITachoPointConfig>(tachoPointsCount);

							for (int i = 0; i < tachoPointsCount; i++)
							{
								tachoPoints.Add(new TachoPointConfigProvider(result[i], m_ParametersCache));
							}
						
							return new SystemItemCollection<uint, ITachoPointConfig>(tachoPoints);
						}

						/// <summary>
						/// Same pattern as the tacho points: one request by shop and machine, null
						/// on failure, each regime point wrapped with the shared cache.
						/// </summary>
						private ISystemItemCollection<uint, IRegimePointConfig> LoadRegimePointsConfig()
						{
							Sdko2RegimePointDO[] result = m_SystemController.GetMachineRegimePoints(m_Shop.Id, m_MachineId);
							if (result == null)
							{
								return null;
							}

							int regimePointsCount = result.Length;
							List<IRegimePointConfig> regimePoints = new List<IRegimePointConfig>(regimePointsCount);

							for (int i = 0; i < regimePointsCount; i++)
							{
								regimePoints.Add(new RegimePointConfigProvider(result[i], m_ParametersCache));
							}
						
							return new SystemItemCollection<uint, IRegimePointConfig>(regimePoints);
						}

						/// <summary>
						/// Families come from model data already held, so no server request is made
						/// here; their parameters load later through the cache.
						/// </summary>
						private ISystemItemCollection<uint, IFamilyConfig> LoadFamiliesConfig()
						{
							if (m_MachineModel.Families == null)
							{
								return null;
							}

							int familiesCount = m_MachineModel.Families.Count;
							List<IFamilyConfig> families = new List<IFamilyConfig>(familiesCount);

							for (int i = 0; i < familiesCount; i++)
							{
								families.Add(new FamilyConfigProvider(m_MachineModel.Families[i], m_ParametersCache));
							}
						
							return new SystemItemCollection<uint, IFamilyConfig>(families);
						}

						private byte[] LoadMnemonicScheme()
						{
							return m_SystemController.GetMachineModelMnemonicScheme(m_MachineModel.ID);
						}

					#endregion IMachineViewConfig Members

					#region Constructors

						/// <summary>
						/// Creates this machine's ParametersCache, which every element, point,
						/// channel and family built from this instance shares. The cache
						/// constructor takes the machine id first and the shop id second.
						/// </summary>
						public MachineModelConfigProvider(IShopConfig shop, Sdko2MachineModelDO machineModel, uint machineId, ScadaControllerProxy scadaController)
						{
							m_Shop = shop;
							m_MachineId = machineId;
							m_SystemController = scadaController;
							m_MachineModel = machineModel;
							m_ParametersCache = new ParametersCache(machineId, shop.Id, scadaController);
						}

					#endregion Constructors
				}
			
			#endregion class MachineModelConfigProvider

			#region class MachineRepairWorkhoursConfigProvider

				/// <summary>
				/// Immutable snapshot of three workhour counters; a counter that is not in use has
				/// no value.
				/// </summary>
				private sealed class MachineRepairWorkhoursConfigProvider : IMachineRepairWorkhoursConfig
				{
					#region Fields

						private readonly KeyValuePair<string, uint>? m_MaintenanceWorkhours;
						private readonly KeyValuePair<string, uint>? m_RepairWorkhours;
						private readonly KeyValuePair<string, uint>? m_OverhaulWorkhours;

					#endregion Fields

					#region IMachineRepairWorkhoursConfig Members

						public KeyValuePair<string, uint>? MaintenanceWorkhours
						{
							get { return m_MaintenanceWorkhours; }
						}

						public KeyValuePair<string, uint>? RepairWorkhours
						{
							get { return m_RepairWorkhours; }
						}

						public KeyValuePair<string, uint>? OverhaulWorkhours
						{
							get { return m_OverhaulWorkhours; }
						}

					#endregion IMachineRepairWorkhoursConfig Members

					#region Constructors

						/// <summary>
						/// For each counter marked Used, stores its name as key and its hours as
						/// value; unused ones stay null. Example: maintenance Used with name M and
						/// 500 hours gives Key M and Value 500, while repair not Used leaves
						/// RepairWorkhours without a value.
						/// </summary>
						public MachineRepairWorkhoursConfigProvider(Sdko2RepairWorkhoursDO repairWorkwours)
						{
							if (repairWorkwours.MaintenanceWorkhours.Used)
							{
								m_MaintenanceWorkhours = new KeyValuePair<string, uint>(repairWorkwours.MaintenanceWorkhours.Name, repairWorkwours.MaintenanceWorkhours.Workhours);
							}

							if (repairWorkwours.RepairWorkhours.Used)
							{
								m_RepairWorkhours = new KeyValuePair<string, uint>(repairWorkwours.RepairWorkhours.Name, repairWorkwours.RepairWorkhours.Workhours);
							}

							if (repairWorkwours.OverhaulWorkhours.Used)
							{
								m_OverhaulWorkhours = new KeyValuePair<string, uint>(repairWorkwours.OverhaulWorkhours.Name, repairWorkwours.OverhaulWorkhours.Workhours);
							}
						}

					#endregion Constructors
				}

			#endregion class MachineRepairWorkhoursConfigProvider

			#region class ParametersCache

				/// <summary>
				/// Per-machine store of parameter wrappers keyed by TagID. Every public path takes
				/// m_ParametersLock and holds it across its server requests. Concurrent lookups for
				/// the same machine therefore wait for each other, and a stored tag is returned as
				/// the same object to every caller.
				/// </summary>
				private sealed class ParametersCache
				{
					#region Fields

						private readonly ScadaControllerProxy m_SystemController;
						private readonly uint m_ShopId;
						private readonly uint m_MachineId;
						/// <summary>
						/// Only grows; entries are never removed or replaced.
						/// </summary>
						private readonly Dictionary<long, IParameterConfig> m_Parameters = new Dictionary<long,IParameterConfig>();
						private readonly object m_ParametersLock = new object();

					#endregion Fields

					#region Constructors

						public ParametersCache(uint machineId, uint shopId, ScadaControllerProxy scadaController)
						{
							m_SystemController = scadaController;
							m_ShopId = shopId;
							m_MachineId = machineId;
						}

					#endregion Constructors

					#region Indexers
						
						/// <summary>
						/// Single-tag lookup. On a miss it asks the server for that one tag and
						/// keeps the answer only if exactly one parameter came back; otherwise it
						/// returns null and stores nothing, so the next lookup asks again. The
						/// answer is stored under its own Id, which is its Tag.TagID.
						/// </summary>
						public IParameterConfig this[Tag1 tag]
						{
							get
							{
								IParameterConfig result = null;
						
								lock(m_ParametersLock)
								{
									if (!m_Parameters.TryGetValue(tag.TagID, out result))
									{
										// A one-element array, so the request and the count check
										// below share the same length.
										Tag1[] tags = new Tag1[]{tag};
										IList<IParameterConfig> newParameters = ConvertToParametersConfig(m_SystemController.GetParameters(m_ShopId, m_MachineId, tags));
										if (newParameters != null && newParameters.Count == tags.Length)
										{
											result = newParameters[0];
											m_Parameters.Add(result.Id, result);
										}
									}
								}

								return result;
							}
						}

					#endregion Indexers

					#region Methods
										
						/// <summary>
						/// Returns results in the order of the requested tags. Cached tags come
						/// from the dictionary and the rest are fetched together in one request.
						/// Example: for tags A, B and C with only A cached, result[0] is A and
						/// newTags holds 1 to B and 2 to C. The server is asked for B and C, and
						/// their answers land at indexes 1 and 2 and enter the cache.
						/// </summary>
						public IEnumerable<IParameterConfig> GetParameters(IList<Tag1> tags)
						{
							if (tags == null)
							{
								return null;
							}

							int tagsCount = tags.Count;
							IParameterConfig[] result = new IParameterConfig[tagsCount];

							lock(m_ParametersLock)
							{
								// разбить список тегов на найденные в кэше и ненайденные
								Dictionary<int, Tag1> newTags = new Dictionary<int, Tag1>();
								IParameterConfig parameter = null;
                        
								for (int i = 0; i < tagsCount; i++)
								{
									parameter = null;
									if (m_Parameters.TryGetValue(tags[i].TagID, out parameter))
									{
										result[i] = parameter;
									}
									else
									{
										// Records the result slot for each missing tag, keyed by
										// its position in the request.
										newTags.Add(i, tags[i]);
									}
								}

								if (newTags.Count != 0)
								{
									int count = newTags.Count;
                            
									Tag1[] newParametersTags = new Tag1[count];
									// The Keys and Values of one Dictionary enumerate in the same
									// order, so newParametersTags[k] and indexes[k] describe the
									// same tag.
									newTags.Values.CopyTo(newParametersTags, 0);

									int[] indexes = new int[count];
									newTags.Keys.CopyTo(indexes, 0);
                                
									// Answers are matched to slots by position, so this relies on
									// the server returning one parameter per tag in request order.
									IList<IParameterConfig> newParameters = ConvertToParametersConfig(m_SystemController.GetParameters(m_ShopId, m_MachineId, newParametersTags));
									if (newParameters == null)
									{
										// A failed request discards the cache hits as well: the
										// caller gets null, not a partial array.
										return null;
									}

									// Each answer goes to the result slot of its original position
									// and into the cache under its own Id.
									for (int i = 0; i < count; i++)
									{
										parameter = newParameters[i];

										result[indexes[i]] = parameter;
										m_Parameters.Add(parameter.Id, parameter);
									}
								}
							}

							return result;
						}

						/// <summary>
						/// The three point lookups ask the server for a point's full parameter
						/// list, for vibration restricted to the given channel directions, and then
						/// merge it with the cache.
						/// </summary>
						public ISystemItemCollection<long, IParameterConfig> GetVibroPointParameters(uint pointId, DirectionTypes channelDirections)
						{
							Sdko2ParameterDO[] parameters = m_SystemController.GetVibroPointParameters(m_ShopId, m_MachineId, pointId, channelDirections);
							return ConvertToParametersConfigWithCache(parameters);
						}

						public ISystemItemCollection<long, IParameterConfig> GetTachoPointParameters(uint pointId)
						{
							Sdko2ParameterDO[] parameters = m_SystemController.GetTachoPointParameters(m_ShopId, m_MachineId, pointId);
							return ConvertToParametersConfigWithCache(parameters);
						}

						public ISystemItemCollection<long, IParameterConfig> GetRegimePointParameters(uint pointId)
						{
							Sdko2ParameterDO[] parameters = m_SystemController.GetRegimePointParameters(m_ShopId, m_MachineId, pointId);
							return ConvertToParametersConfigWithCache(parameters);
						}

					#endregion Methods

					#region Commnon Methods
						/// <summary>
						/// Wraps raw parameters without touching the cache; callers hold the lock
						/// and add the results themselves.
						/// </summary>
						private IList<IParameterConfig> ConvertToParametersConfig(Sdko2ParameterDO[] parameters)
						{
							if (parameters == null)
							{
								return null;
							}

							int parametersCount = parameters.Length;
							List<IParameterConfig> configs = new List<IParameterConfig>(parametersCount);

							for(int i = 0; i < parametersCount; i++)
							{
								// Resolved per parameter: a vibration tag may cost one request for
								// the elements plus one for each element searched.
								IList<Sdko2DeviceMap> deviceMaps = GetDeviceMaps(parameters[i].Tag.TagID);

								configs.Add(new ParameterConfigProvider(parameters[i], deviceMaps));
							}

							return configs;
						}

						/// <summary>
						/// Reuses the cached wrapper with the same TagID when there is one. The
						/// same tag read through a family, a point or a channel therefore yields
						/// one object.
						/// </summary>
						private ISystemItemCollection<long, IParameterConfig> ConvertToParametersConfigWithCache(Sdko2ParameterDO[] parameters)
						{
							// если список=null, то метод вернет null
							if (parameters == null)
							{
								return null;
							}

							// создать список
							int parametersCount = parameters.Length;
							List<IParameterConfig> configs = new List<IParameterConfig>(parametersCount);

							lock(m_ParametersLock)
							{
								IParameterConfig config = null;

								for(int i = 0; i < parametersCount; i++)
								{
									// для любого элемента найти его в кэше или создать новый элемент
									config = null;
									if (!m_Parameters.TryGetValue(parameters[i].Tag.TagID, out config))
									{
										// создать элемент если нет его в кэше
										IList<Sdko2DeviceMap> deviceMaps = GetDeviceMaps(parameters[i].Tag.TagID);
										config = new ParameterConfigProvider(parameters[i], deviceMaps);

										// добавить новый элемент в кэш
										m_Parameters.Add(config.Id, config);
									}

									// добавить элемент в список ответов
									configs.Add(config);
								}
							}

							// обернуть в SystemItemCollection и вернуть
							return new SystemItemCollection<long, IParameterConfig>(configs);
						}

					#endregion Common Methods

					#region Device Maps
						/// <summary>
						/// Finds the hardware mappings for a tag by its prefix, which TagConverter
						/// decodes, then walks the matching point lists from the server. Vibration
						/// tags give at most one map, from the channel whose direction matches.
						/// Tachometer tags give all maps of the point, and regime tags give one map
						/// only when the point is linked to a device. Any other prefix, or a failed
						/// request, gives an empty list, never null.
						/// </summary>
						private IList<Sdko2DeviceMap> GetDeviceMaps(long tag)
						{
							IList<Sdko2DeviceMap> result = new List<Sdko2DeviceMap>(1);
                
							TagPrefixes tagPrefix = TagConverter.ExtractTagPrefix(tag);
							switch (tagPrefix)
							{
								case TagPrefixes.Vibration:
								{
									UInt16 pointNumber = 0;
									ParameterTagIDs type = ParameterTagIDs.ErrorType;
									byte channelDirection = 0;
									byte harmonicNum = 0;

									// Decodes the point number and channel direction that are
									// compared below.
									TagConverter.SplitVibroParameterTag(tag, ref pointNumber, ref type, ref channelDirection, ref harmonicNum); 

									IList<Sdko2MachineElementDO> machineElements = m_SystemController.GetMachineElements(m_ShopId, m_MachineId);
									if (machineElements == null)
									{
										break;
									}
									foreach (Sdko2MachineElementDO machineElement in machineElements)
									{
										// Vibration points hang under elements, so each element
										// searched costs one request until a map is found.
										IList<Sdko2VibroPointDO> pointsVib = m_SystemController.GetElementVibroPoints(m_ShopId, m_MachineId, machineElement.LogicNumber);
										if (pointsVib == null)
										{
											continue;
										}
										foreach (Sdko2VibroPointDO pointVib in pointsVib)
										{
											if (pointVib.LogicNumber == pointNumber)
											{
												foreach (Sdko2VibroChannelDO channelVib in pointVib.Channels)
												{
													if ((byte) channelVib.Direction == channelDirection)
													{
														result.Add(channelVib.DeviceMap);
														break;
													}
												}

												// After the matching point, the search leaves this
												// element whether or not a channel matched. It moves
												// on to the next element only if nothing was added.
												break;
											}
										}

										if (result.Count != 0)
										{
											break;
										}
									}
								}
								break;

								case TagPrefixes.Tachometer:
								{
									UInt16 pointNumber = 0;
									ParameterTagIDs type = ParameterTagIDs.ErrorType;

									// Decodes the point number; tacho points are listed per
									// machine, so one request is enough.
									TagConverter.SplitTachoParameterTag(tag, ref pointNumber, ref type); 
                            
									IList<Sdko2TachoPointDO> pointsTacho = m_SystemController.GetMachineTachoPoints(m_ShopId, m_MachineId);
									if (pointsTacho == null)
									{
										break;
									}
									foreach (Sdko2TachoPointDO pointTacho in pointsTacho)
									{
										if (pointTacho.LogicNumber == pointNumber)
										{
											foreach (Sdko2DeviceMap deviceMap in pointTacho.DeviceMaps)
											{
												result.Add(deviceMap);
											}

											break;
										}
									}
								}
								break;

								case TagPrefixes.Regime:
								{
									UInt16 pointNumber = 0;
									ParameterTagIDs type = ParameterTagIDs.ErrorType;

									TagConverter.SplitRegimeParameterTag(tag, ref pointNumber, ref type); 
                            
									IList<Sdko2RegimePointDO> pointsRegime = m_SystemController.GetMachineRegimePoints(m_ShopId, m_MachineId);
									if (pointsRegime == null)
									{
										break;
									}
									foreach (Sdko2RegimePointDO pointRegime in pointsRegime)
									{
										if (pointRegime.LogicNumber == pointNumber)
										{
											// A regime point that is not linked to a device
											// contributes no map, leaving the list empty.
											if (pointRegime.LinkedToDevice)
											{
												result.Add(pointRegime.DeviceMap);
											}

											break;
										}
									}
								}
								break;
							}

							return result;
						}

					#endregion Device Maps
				}

			#endregion class ParametersCache

			#region class MachineElementConfigProvider

				/// <summary>
				/// Wraps one machine element. Its vibro points are fetched on first read, using the
				/// owning machine's shop id and number and this element's LogicNumber.
				/// </summary>
				private sealed class MachineElementConfigProvider: IMachineElementConfig 
				{
					#region Fields
				
						private readonly object m_VibroPointsLock = new object();
						private readonly ScadaControllerProxy m_SystemController;
						private readonly Sdko2MachineElementDO m_Element;
						private readonly ParametersCache m_ParametersCache;
						private ISystemItemCollection<uint, IVibroPointConfig> m_VibroPointsConfig;
						/// <summary>
						/// Owning machine; vibro point requests need its Shop.Id and Id.
						/// </summary>
						private readonly IMachineConfig m_Machine;

					#endregion Fields

					#region IMachineElementConfig Members

						public uint Id
						{
							get	{ return m_Element.LogicNumber; }
						}

						public string Description
						{
							get { return m_Element.Description; }
						}

						public ISystemItemCollection<uint, IVibroPointConfig> VibroPoints
						{
							get
							{
								if (m_VibroPointsConfig == null)
								{
									lock (m_VibroPointsLock)
									{
										// Convert from Sdko2VibroPointDO classes to IVibroPointConfig classes
										if (m_VibroPointsConfig == null)
										{
											m_VibroPointsConfig = LoadVibroPointsConfig();
										}
									}
								}
                        
								return m_VibroPointsConfig;
							}
						}

						public long StateTag
						{
							get	{ return m_Element.State.TagID; }
						}

						/// <summary>
						/// Taken from the element's SdkoNumber, while Id uses its LogicNumber.
						/// </summary>
						public uint ViewNumber
						{
							get	{ return m_Element.SdkoNumber; }
						}

					#endregion IMachineElementConfig Members

					#region Constructors

						public MachineElementConfigProvider(IMachineConfig machine, Sdko2MachineElementDO element, ParametersCache parametersCache, ScadaControllerProxy scadaController)
						{
							m_Machine = machine;
							m_Element = element;
							m_ParametersCache = parametersCache;
							m_SystemController = scadaController;
						}

						private ISystemItemCollection<uint, IVibroPointConfig> LoadVibroPointsConfig()
						{
							Sdko2VibroPointDO[] result = m_SystemController.GetElementVibroPoints(m_Machine.Shop.Id, m_Machine.Id, m_Element.LogicNumber);
							if (result == null)
							{
								return null;
							}

							int vibroPointsCount = result.Length;
							List<IVibroPointConfig> vibroPoints = new List<IVibroPointConfig>(vibroPointsCount);

							for (int i = 0; i < vibroPointsCount; i++)
							{
								// Passing this lets each vibro point report its element, and
								// through that element the machine.
								vibroPoints.Add(new VibroPointConfigProvider(this, result[i], m_ParametersCache));
							}
						
							return new SystemItemCollection<uint, IVibroPointConfig>(vibroPoints);
						}

						public IMachineConfig Machine 
						{
							get { return m_Machine; }
						}

					#endregion Constructors
				}

			#endregion class MachineElementConfigProvider

			#region class ParameterConfigProvider

				/// <summary>
				/// Immutable wrapper of one parameter and its device maps, keyed by tag. It also
				/// serves as its own IRegionsConfig, so Regions returns this and the four levels
				/// read straight from the parameter's region data.
				/// </summary>
				private sealed class ParameterConfigProvider: IParameterConfig, IRegionsConfig
				{
					#region Fields

						private readonly Sdko2ParameterDO m_Parameter;
						private readonly IList<Sdko2DeviceMap> m_DeviceMaps;

					#endregion Fields

					#region IParameterConfig Members

						public long Id
						{
							get { return m_Parameter.Tag.TagID; }
						}

						public string Description
						{
							get	{ return m_Parameter.Description; }
						}

						public float MinValue
						{
							get	{ return m_Parameter.MinValue; }
						}

						public float MaxValue
						{
							get	{ return m_Parameter.MaxValue; }
						}

						public SignalTypes SignalType
						{
							get	{ return m_Parameter.SignalType; }
						}

						public UnitTypes UnitType
						{
							get	{ return m_Parameter.UnitType; }
						}

						public ValueTypes ValueType
						{
							get	{ return m_Parameter.ValueType;	}
						}

						public IRegionsConfig Regions
						{
							get	{ return this; }
						}

						public IList<Sdko2DeviceMap> DeviceMaps
						{
							get	{ return m_DeviceMaps; }
						}

					#endregion IParameterConfig Members

					#region IRegionsConfig Members

						/// <summary>
						/// Each level is null when the matching Have flag is false, so callers can
						/// tell an unset threshold from one set to 0.
						/// </summary>
						public float? LowAlarmLevel
						{
							get
							{
								if (!m_Parameter.Regions.HaveLowAlarmLevel)
								{
									return null;
								}

								return m_Parameter.Regions.LowAlarmLevel;
							}
						}

						public float? LowWarningLevel
						{
							get
							{
								if (!m_Parameter.Regions.HaveLowWarningLevel)
								{
									return null;
								}

								return m_Parameter.Regions.LowWarningLevel;
							}
						}

						public float? HighWarningLevel
						{
							get
							{
								if (!m_Parameter.Regions.HaveHighWarningLevel)
								{
									return null;
								}

								return m_Parameter.Regions.HighWarningLevel;
							}
						}

						public float? HighAlarmLevel
						{
							get
							{
								if (!m_Parameter.Regions.HaveHighAlarmLevel)
								{
									return null;
								}

								return m_Parameter.Regions.HighAlarmLevel;
							}
						}

					#endregion IRegionsConfig Members

					#region Constructors

						public ParameterConfigProvider(Sdko2ParameterDO parameter, IList<Sdko2DeviceMap> deviceMaps)
						{
							m_Parameter = parameter;
							m_DeviceMaps = deviceMaps;
						}

					#endregion Constructors
				}

			#endregion class ParameterConfigProvider

			#region class RegimePointConfigProvider

				/// <summary>
				/// Wraps one regime point; its parameters come from the shared cache by the point's
				/// LogicNumber.
				/// </summary>
				private sealed class RegimePointConfigProvider: IRegimePointConfig 
				{
					#region Fields
				
						private readonly object m_ParametersLock = new object();

						private readonly Sdko2RegimePointDO m_RegimePoint;
						private readonly ParametersCache m_ParametersCache;
						private ISystemItemCollection<long, IParameterConfig> m_ParametersConfig;

					#endregion Fields

					#region IRegimePointConfig Members

						public uint Id
						{
							get { return m_RegimePoint.LogicNumber; }
						}

						public string Description
						{
							get { return m_RegimePoint.Description; }
						}

						public string Suffix
						{
							get { return m_RegimePoint.Suffix; }
						}

						public UnitTypes UnitType
						{
							get { return m_RegimePoint.UnitType; }
						}

						public ValueTypes ValueType
						{
							get	{ return m_RegimePoint.ValueType; }
						}

						public ISystemItemCollection<long, IParameterConfig> Parameters
						{
							get 
							{
								if (m_ParametersConfig == null)
								{
									lock(m_ParametersLock)
									{
										if (m_ParametersConfig == null)
										{
											// A failed request leaves the field null, so the next
											// read asks again.
											m_ParametersConfig = m_ParametersCache.GetRegimePointParameters(Id);
										}
									}
								}

								return m_ParametersConfig;
							}
						}

						public Sdko2DeviceMap DeviceMap
						{
							get { return m_RegimePoint.DeviceMap; }
						}

					#endregion IRegimePointConfig Members

					#region Constructors
				
						public RegimePointConfigProvider(Sdko2RegimePointDO regimePoint, ParametersCache parametersCache)
						{
							m_RegimePoint = regimePoint;
							m_ParametersCache = parametersCache;
						}

					#endregion Constructors
				}

			#endregion class RegimePointConfigProvider

			#region class ScadaControllerProxy

				/// <summary>
				/// Wraps each SCADAController call the providers use. Only SCADAFacadeException is
				/// caught: it goes to OnSystemConfigError and the call returns null, or 0 for
				/// ServerPort. Any other exception passes through to the caller.
				/// </summary>
				private class ScadaControllerProxy
				{
					#region Fields
						
						private readonly SCADAController m_SCADAController;
						
						/// <summary>
						/// Backing delegate for Error; add and remove are synchronized, and raising
						/// copies it first.
						/// </summary>
						private ServerErrorEventHandler m_ServerError;
						
					#endregion Fields

					#region SCADAController Proxy

						public Sdko2SystemInfoDO GetSystemInfo()
						{
							Sdko2SystemInfoDO result = null;

							try
							{
								result = m_SCADAController.GetSystemInfo();
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}
						
						public Sdko2StateRecordDO[] GetHandbooks(HandbookTypes handbookType)
						{
							Sdko2StateRecordDO[] result = null;

							try
							{
								result = m_SCADAController.GetHandbooks(handbookType);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2ShopViewDO GetShopView(uint workshopID)
						{
							Sdko2ShopViewDO result = null;

							try
							{
								result = m_SCADAController.GetShopView(workshopID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2MachineDO[] GetMachinesInfo(uint workshopID)
						{
							Sdko2MachineDO[] result = null;

							try
							{
								result = m_SCADAController.GetMachinesInfo(workshopID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public byte[] GetShopMnemonicScheme(uint shopID)
						{
							byte[] result = null;

							try
							{
								result = m_SCADAController.GetShopMnemonicScheme(shopID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public byte[] GetMachineModelMnemonicScheme(uint machineModelID)
						{
							byte[] result = null;

							try
							{
								result = m_SCADAController.GetMachineModelMnemonicScheme(machineModelID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2MachineElementDO[] GetMachineElements(uint workshopID, uint machineID)
						{
							Sdko2MachineElementDO[] result = null;

							try
							{
								result = m_SCADAController.GetMachineElements(workshopID, machineID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2VibroPointDO[] GetElementVibroPoints(uint workshopID, uint machineID, uint elementID)
						{
							Sdko2VibroPointDO[] result = null;

							try
							{
								result = m_SCADAController.GetElementVibroPoints(workshopID, machineID, elementID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2RegimePointDO[] GetMachineRegimePoints(uint workshopID, uint machineID)
						{
							Sdko2RegimePointDO[] result = null;

							try
							{
								result = m_SCADAController.GetMachineRegimePoints(workshopID, machineID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2TachoPointDO[] GetMachineTachoPoints(uint workshopID, uint machineID)
						{
							Sdko2TachoPointDO[] result = null;

							try
							{
								result = m_SCADAController.GetMachineTachoPoints(workshopID, machineID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2RepairWorkhoursDO GetMachineWorkhours(uint workshopID, uint machineID)
						{
							Sdko2RepairWorkhoursDO result = null;

							try
							{
								result = m_SCADAController.GetMachineWorkhours(workshopID, machineID);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2ParameterDO[] GetParameters(uint workshopID, uint machineID, Tag1[] tags)
						{
							Sdko2ParameterDO[] result = null;

							try
							{
								result = m_SCADAController.GetParameters(workshopID, machineID, tags);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2ParameterDO[] GetVibroPointParameters(uint workshopID, uint machineID, uint pointNumber, DirectionTypes channelDirection)
						{
							Sdko2ParameterDO[] result = null;

							try
							{
								result = m_SCADAController.GetVibroPointParameters(workshopID, machineID, pointNumber, channelDirection);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2ParameterDO[] GetTachoPointParameters(uint workshopID, uint machineID, uint pointNumber)
						{
							Sdko2ParameterDO[] result = null;

							try
							{
								result = m_SCADAController.GetTachoPointParameters(workshopID, machineID, pointNumber);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						public Sdko2ParameterDO[] GetRegimePointParameters(uint workshopID, uint machineID, uint pointNumber)
						{
							Sdko2ParameterDO[] result = null;

							try
							{
								result = m_SCADAController.GetRegimePointParameters(workshopID, machineID, pointNumber);
							}
							catch (SCADAFacadeException exc)
							{
								result = null;
								OnSystemConfigError(exc);
							}

							return result;
						}

						/// <summary>
						/// Same pattern as the calls above: the error is reported and null is
						/// returned.
						/// </summary>
						public byte[] LoadAstdFileFromServer(ServerDataFileTypes serverDataFileType, string fileName)
						{
							try
							{
								return m_SCADAController.LoadAstdFileFromServer(serverDataFileType, fileName);
							}
							catch (SCADAFacadeException exc)
							{
								OnSystemConfigError(exc);
							}

							return null;
						}

						public IDictionary<string, Sdko2StateRecordDO[]> GetAllHandbooks()
						{
							try
							{
								return m_SCADAController.GetAllHandbooks();
							}
							catch (SCADAFacadeException exc)
							{
								OnSystemConfigError(exc);
							}

							return null;
						}

						/// <summary>
						/// Read from the controller on each access and never cached; null after a
						/// reported failure.
						/// </summary>
						public string ServerName
						{
							get
							{
								try
								{
									return m_SCADAController.ServerName;
								}
								catch(SCADAFacadeException exc)
								{
									OnSystemConfigError(exc);
								}

								return null;
							}
						}

						/// <summary>
						/// Returns 0 after a reported failure.
						/// </summary>
						public ushort ServerPort
						{
							get
							{
								try
								{
									return m_SCADAController.ServerPort;
								}
								catch(SCADAFacadeException exc)
								{
									OnSystemConfigError(exc);
								}

								return 0;
							}
						}

						#region Error Handler

							public event ServerErrorEventHandler Error 
							{
								// Synchronized accessors lock on this instance, so concurrent
								// subscribe and unsubscribe calls do not lose each other's
								// handlers.
								[MethodImpl(MethodImplOptions.Synchronized)]
								add
								{
									m_ServerError += value;
								}
								[MethodImpl(MethodImplOptions.Synchronized)]
								remove
								{
									m_ServerError -= value;
								}
							}

							/// <summary>
							/// Copies the delegate to a local before testing it, so an unsubscribe
							/// on another thread between the test and the call cannot leave it
							/// null. With no subscribers the error is dropped silently.
							/// SystemConfigProvider also calls this directly for SignalViewConfig
							/// failures.
							/// </summary>
							public void OnSystemConfigError(Exception ex)
							{
								ServerErrorEventHandler handler = m_ServerError;
								if (handler != null)
								{
									handler(this, new ServerErrorEventArgs(ex));
								}
							}

						#endregion Error Handler

					#endregion SCADAController Proxy

					#region Constructors

						public ScadaControllerProxy(SCADAController scadaController)
						{
							m_SCADAController = scadaController;
						}

					#endregion Constructors
				}

			#endregion class ScadaControllerProxy

			#region class ShopConfigProvider

				/// <summary>
				/// Represents one shop from the system info. It keeps the vcs_servers.xml document
				/// for its machines, loads the machine list and shop view on first read, and
				/// reports server name and port through the proxy.
				/// </summary>
				private sealed class ShopConfigProvider : IShopConfig
				{
					#region Fields
				
						private readonly object m_MachinesLock = new object();
						private readonly object m_ShopViewLock = new object();

						/// <summary>
						/// The whole vcs_servers.xml document, shared by every shop of the system.
						/// </summary>
						private readonly XmlNode m_XmlConfigNode;
						private readonly ScadaControllerProxy m_SystemController;
						private readonly ISystemItem<uint> m_ShopInfo;
						/// <summary>
						/// Per-machine model providers keyed by machine LogicNumber; filled only
						/// inside LoadMachinesConfig under m_MachinesLock.
						/// </summary>
						private Dictionary<uint, MachineModelConfigProvider> m_MachineModelsConfig = new Dictionary<uint, MachineModelConfigProvider>();
						private ISystemItemCollection<uint, IMachineConfig> m_MachinesConfig;
						private IShopViewConfig m_ShopViewConfig;
						private readonly ISystemConfig m_System;

					#endregion Fields

					#region ISystem

                public ISystemConfig System
					{
						get { return m_System; }
					}
					#endregion ISystem

					#region IShopConfig Members

						public uint Id
						{
							get	{return m_ShopInfo.Id;}
						}
                

						public string Description
						{
							get	{return m_ShopInfo.Description;}
						}


						/// <summary>
						/// Keyed by machine LogicNumber, and machine numbers must be distinct
						/// within a shop or the collection constructor throws. A failed request
						/// leaves the field null, and the next read asks again.
						/// </summary>
						public ISystemItemCollection<uint, IMachineConfig> Machines
						{
							get
							{
								if (m_MachinesConfig == null)
								{
									lock (m_MachinesLock)
									{
										// Convert from Sdko2MachineDO classes to IMachineConfig classes
										if (m_MachinesConfig == null)
										{
							                m_MachinesConfig = LoadMachinesConfig();
										}
									}
								}
                    
								return m_MachinesConfig;
							}
						}

						/// <summary>
						/// Null when the server returns no view for this shop; retried on the next
						/// read.
						/// </summary>
						public IShopViewConfig View
						{
							get 
							{
								if (m_ShopViewConfig == null)
								{
									lock (m_ShopViewLock)
									{
										if (m_ShopViewConfig == null)
										{
											m_ShopViewConfig = LoadShopViewConfig();
										}
									}
								}

								return m_ShopViewConfig;
							}
						}

						private ISystemItemCollection<uint, IMachineConfig> LoadMachinesConfig()
						{
							// Asks the server for the shop's machines; null after a failed request
							// makes the method return null.
							Sdko2MachineDO[] result = m_SystemController.GetMachinesInfo(m_ShopInfo.Id);
							if (result == null)
							{
								return null;
							}

							int machinesCount = result.Length;
							List<IMachineConfig> machines = new List<IMachineConfig>(machinesCount);

							for (int i = 0; i < machinesCount; i++)
							{
								Sdko2MachineDO machineDO = result[i];

								MachineModelConfigProvider model = null;
								// Each machine in this shop gets its own model provider, keyed by
								// machine number, so its machineId and ParametersCache belong to
								// that machine.
								if (!m_MachineModelsConfig.TryGetValue(machineDO.LogicNumber, out model))
								{
									model = new MachineModelConfigProvider(this, machineDO.MachineModel, machineDO.LogicNumber, m_SystemController);
									m_MachineModelsConfig.Add(machineDO.LogicNumber, model);
								}

								// The MachineConfigProvider constructor reads the model's
								// TachoPoints, so each newly met machine costs a tacho-point request
								// to the server here.
								machines.Add(new MachineConfigProvider(this, machineDO, model, m_SystemController, m_XmlConfigNode));
							}
						
							return new SystemItemCollection<uint, IMachineConfig>(machines);
						}

						private IShopViewConfig LoadShopViewConfig()
						{
							Sdko2ShopViewDO config = m_SystemController.GetShopView(m_ShopInfo.Id);
							if (config == null)
							{
								return null;
							}

							// Passing this lets the view resolve machine numbers in saved rows and
							// build a default layout from Machines.
							return new ShopViewConfigProvider(config, this, m_SystemController);
						}

						/// <summary>
						/// All shops share the one proxy, so every shop reports the same server
						/// name and port.
						/// </summary>
						public string ServerName
						{
							get { return m_SystemController.ServerName; }
						}

						public ushort ServerPort
						{
							get { return m_SystemController.ServerPort; }
						}

					#endregion IShopConfig Members

					#region Constructors

						public ShopConfigProvider(ISystemConfig system, NodeDescription desc, ScadaControllerProxy scadaController, XmlNode xmlConfigNode)
						{
							m_System = system;
							// The shop's id and name come from its node description; a null
							// description gives id 0 and an empty name.
							m_ShopInfo = NodeDescriptionToSystemItem(desc);
							m_SystemController = scadaController;
							m_XmlConfigNode = xmlConfigNode;
						}

					#endregion Constructors
				}

			#endregion class ShopConfigProvider

			#region class ShopViewConfigProvider

				/// <summary>
				/// Wraps a shop's saved view. Its rows come from the saved layout when there is
				/// one. Otherwise a default layout is built from the shop's machines and the
				/// recommended screen size.
				/// </summary>
				private sealed class ShopViewConfigProvider : IShopViewConfig 
				{
					#region Constants

						/// <summary>
						/// Minimum panel width for a one-row layout; below it, BuildDefaultShopView
						/// uses two rows.
						/// </summary>
						private const uint MachineViewMinWidthForRowView = 124;
						/// <summary>
						/// Horizontal spacing given to each row of the default layout.
						/// </summary>
						private const uint DefaultSpacing = 4;

					#endregion Constants

					#region Fields

						private readonly object m_MnemonicSchemeLock = new object();

						private readonly ScadaControllerProxy m_SystemController;
						private readonly Sdko2ShopViewDO m_ShopView;
						/// <summary>
						/// Filled on the first read of RecommendedScreenSize and reused afterwards.
						/// </summary>
						private KeyValuePair<uint, uint>? m_RecommendedScreenSize;
						private readonly IShopConfig m_ShopConfig;
						private ISystemItemCollection<uint, IShopViewRowConfig> m_ShopViewConfig;
						private byte[] m_MnemonicScheme;

					#endregion Fields

			  
					#region IShopViewConfig Members

						public KeyValuePair<uint, uint> RecommendedScreenSize
						{
							get 
							{
								if (m_RecommendedScreenSize.HasValue)
								{
									return m_RecommendedScreenSize.Value;
								}

								// Parses text of the form widthxheight, ignoring letter case
								// because of ToLower, so 1280x1024 and 1280X1024 both give (1280,
								// 1024). TryParse sets its output to 0 on failure, so 1280x gives
								// (1280, 0). Text that does not split into exactly two parts, such
								// as 1280, gives (0, 0).
								string[] screenSizeStrings = m_ShopView.ShopAreaInPixels.ToLower().Split('x');

								uint width = 0;
								uint height = 0;
								if (screenSizeStrings.Length == 2)
								{
									UInt32.TryParse(screenSizeStrings[0], out width);
									UInt32.TryParse(screenSizeStrings[1], out height);
								}

								m_RecommendedScreenSize = new KeyValuePair<uint, uint>(width, height);

								return m_RecommendedScreenSize.Value; 
							}
						}

						public bool UseShopView
						{
							get	{ return m_ShopView.UseShopView; }
						}

						public bool UseShopCustomView
						{
							get	{ return m_ShopView.UseShopCustomView; }
						}

						public ISystemItemCollection<uint, IShopViewRowConfig> ShopView
						{
							get
							{
								if (m_ShopViewConfig != null)
								{
									return m_ShopViewConfig;
								}

								// Проверка, есть ли сохраненный мнемосхема цеха
								int rowsCount = m_ShopView.MachinesViewRows.Count;
								// Saved rows come first; the default layout is used only when the
								// saved row list is empty.
								if (rowsCount > 0)
								{
									// есть сохраненный мнемосхемы тогда преобразуем его в IShopViewRowConfig 
									List<IShopViewRowConfig> shopViewRows = new List<IShopViewRowConfig>(rowsCount);
									for (int i = 0; i < rowsCount; i++)
									{
										Sdko2MachinesViewRowDO machinesViewRow = m_ShopView.MachinesViewRows[i];
										shopViewRows.Add(new ShopViewRowConfigProvider(machinesViewRow, m_ShopConfig));
									}

									m_ShopViewConfig = new SystemItemCollection<uint, IShopViewRowConfig>(shopViewRows);
								}
								else
								{
									// если не созранён формируем дефолтным способом
									m_ShopViewConfig = BuildDefaultShopView();
								}

								return m_ShopViewConfig;
							}
						}

						public bool UseMachineSchemeView
						{
							get { return m_ShopView.UseMachineSchemeView; }
						}

						public byte[] MnemonicScheme
						{
							get
							{
								if (m_MnemonicScheme == null)
								{
									lock(m_MnemonicSchemeLock)
									{
										if (m_MnemonicScheme == null)
										{
											m_MnemonicScheme = LoadMnemonicScheme();
										}
									}
								}

								return m_MnemonicScheme;
							}
						}

						/// <summary>
						/// Splits the machines into one or two left-aligned rows. The panel width
						/// per machine is the screen width divided by the machine count, rounded
						/// up; at 124 or more there is one row, otherwise two. Each row holds the
						/// machine count divided by the row count, rounded up. Example: width 1280
						/// with 8 machines gives 160, so one row of 8; with 12 machines it gives
						/// 107, so two rows of 6. Zero machines give an empty collection.
						/// </summary>
						private ISystemItemCollection<uint, IShopViewRowConfig> BuildDefaultShopView()
						{
							int machinesCount = m_ShopConfig.Machines.Count;
							List<IShopViewRowConfig> rows = new List<IShopViewRowConfig>();

							// Если ничего нет построить пустой список
							if (machinesCount != 0)
							{   
								// если сохранённых нет, то автоматически ставим на весь экран
								KeyValuePair<uint, uint> recommendedScreenSize = RecommendedScreenSize;
								// Rounds up to a whole number: 1280 over 12 is 106.67, giving 107.
								// A width of 0 gives 0 here and therefore two rows.
								uint paranelWidth = (uint) Math.Ceiling((double) recommendedScreenSize.Key/(double) machinesCount);

							   // если видимое приложение менее 124 лампочек, ставим 2 панели
								uint rowCount = paranelWidth >= MachineViewMinWidthForRowView ? 1U : 2U;
								// Machines per row, rounded up so the rows hold them all: 7
								// machines in two rows give 4 per row.
								uint xCount = (uint) Math.Ceiling((double) machinesCount/(double) rowCount);
   
								// создать дефолтные настройки для ряда мнемосхем
								IEnumerable<IMachineConfig> machines = m_ShopConfig.Machines; 
								IEnumerator<IMachineConfig> machinesEnumerator = machines.GetEnumerator();
								// moveNext tracks whether Current is valid; both loops stop as
								// soon as the enumerator runs out, so with two rows 7 machines
								// give rows of 4 and 3.
								bool moveNext = machinesEnumerator.MoveNext();


								for (uint i = 0; i < rowCount && moveNext != false; i++)
								{
									List<IMachineConfig> tempMachines = new List<IMachineConfig>();
									for (uint j = 0; j < xCount && moveNext != false; j++)
									{
										// добавить мнемосхему в ряд
										tempMachines.Add(machinesEnumerator.Current);

										// перейти к следующей мнемосхеме
										moveNext = machinesEnumerator.MoveNext();
									}

									// Row ids follow the row index, 0 and 1.
									rows.Add(new ShopViewRowConfigProvider(i, ShopViewRowHAlign.Left, DefaultSpacing, new SystemItemCollection<uint, IMachineConfig>(tempMachines)));
								}
							}

							return new SystemItemCollection<uint, IShopViewRowConfig>(rows);
						}

						/// <summary>
						/// Requested by shop id; null after a failed request leaves MnemonicScheme
						/// unset for a retry.
						/// </summary>
						private byte[] LoadMnemonicScheme()
						{
							return m_SystemController.GetShopMnemonicScheme(m_ShopConfig.Id);
						}

					#endregion IShopViewConfig Members

					#region Constructors

						public ShopViewConfigProvider(Sdko2ShopViewDO shopView, IShopConfig shopConfig, ScadaControllerProxy scadaController)
						{
							m_ShopView = shopView;
							m_ShopConfig = shopConfig;
							m_SystemController = scadaController;
						}

					#endregion Constructors
				}

			#endregion class ShopViewConfigProvider

			#region class ShopViewRowConfigProvider

				/// <summary>
				/// One row of the shop view, either converted from a saved row or built directly by
				/// the default layout. Description is always null.
				/// </summary>
				private sealed class ShopViewRowConfigProvider : IShopViewRowConfig 
				{
					#region Fields

						private readonly uint m_Id;
						private readonly ShopViewRowHAlign m_HAlign;
						private readonly uint m_HSpacing;
						private readonly ISystemItemCollection<uint, IMachineConfig> m_Machines;

					#endregion Fields

					#region IShopViewRowConfig Members

						public uint Id
						{
							get { return m_Id; }
						}

						public string Description
						{
							get { return null; }
						}

						public ShopViewRowHAlign HAlign
						{
							get { return m_HAlign; }
						}

						public uint HSpacing
						{
							get { return m_HSpacing; }
						}

						public ISystemItemCollection<uint, IMachineConfig> Machines
						{
							get { return m_Machines; }
						}

						/// <summary>
						/// Saved alignment code: 1 is Left, 2 is Right, and any other value, 0
						/// included, is Center.
						/// </summary>
						private static ShopViewRowHAlign ConvertAlign(Byte align)
						{
							switch (align)
							{
								case 1: 
									return ShopViewRowHAlign.Left;
								case 2: 
									return ShopViewRowHAlign.Right;
								default: 
									return ShopViewRowHAlign.Center;
							}
						}

						/// <summary>
						/// Resolves saved machine numbers against the shop's Machines. The saved
						/// order is kept, and numbers the shop does not have are dropped silently.
						/// Example: saved 4, 9, 2 with 9 unknown gives machines 4 and 2.
						/// </summary>
						private static ISystemItemCollection<uint, IMachineConfig> ConvertMachines(IList<uint> machines, IShopConfig shopConfig)
						{
							int machinesCount = machines.Count;
							List<IMachineConfig> machinesConfig = new List<IMachineConfig>(machinesCount);

							for (int i = 0; i < machinesCount; i++)
							{
								IMachineConfig machineConfig = null;
								if (shopConfig.Machines.TryGetValue(machines[i], out machineConfig))
								{
									machinesConfig.Add(machineConfig);
								}
							}

							return new SystemItemCollection<uint, IMachineConfig>(machinesConfig);
						}

					#endregion IShopViewRowConfig Members

					#region Constructors

						public ShopViewRowConfigProvider(Sdko2MachinesViewRowDO shopViewRow, IShopConfig shopConfig)
						{
							m_Id = shopViewRow.Number;
							m_HAlign = ConvertAlign(shopViewRow.Align);
							m_HSpacing = shopViewRow.Spacing;
							m_Machines = ConvertMachines(shopViewRow.Machines, shopConfig);
						}

						public ShopViewRowConfigProvider(uint id, ShopViewRowHAlign hAlign, uint hSpacing, ISystemItemCollection<uint, IMachineConfig> machines)
						{
							m_Id = id;
							m_HAlign = hAlign;
							m_HSpacing = hSpacing;
							m_Machines = machines;
						}

					#endregion Constructors
				}

			#endregion class ShopViewRowConfigProvider

			#region class SystemItemCollection<tKey, tValue>

				/// <summary>
				/// Read-only collection kept both as a list, for order and index access, and as a
				/// dictionary keyed by each item's Id, for lookup. Every collection in this tree is
				/// one of these.
				/// </summary>
				private sealed class SystemItemCollection<tKey, tValue> : ISystemItemCollection<tKey, tValue> where tValue : ISystemItem<tKey>
				{
					#region Fields

						/// <summary>
						/// Items in the order given to the constructor; this[int] and enumeration
						/// use it.
						/// </summary>
						private readonly List<tValue> m_Collection = new List<tValue>();
						private readonly Dictionary<tKey, tValue> m_Dictionary = new Dictionary<tKey,tValue>();

					#endregion Fields

					#region IEnumerable Members
				
						IEnumerator IEnumerable.GetEnumerator()
						{
							return m_Collection.GetEnumerator();
						}

						public IEnumerator<tValue> GetEnumerator()
						{
							return m_Collection.GetEnumerator();
						}

					#endregion IEnumerable Members

					#region ISystemItemCollection members

						public int Count
						{
							get { return m_Collection.Count; }
						}

						/// <summary>
						/// Keys come from the dictionary, and the Dictionary class does not promise
						/// that their order matches the list.
						/// </summary>
						public IEnumerable<tKey> Ids
						{
							get { return m_Dictionary.Keys; }
						}

						public bool Contains(tKey id)
						{
							return m_Dictionary.ContainsKey(id);
						}

						public tValue this[int ndx]
						{
							get { return m_Collection[ndx]; }
						}

						/// <summary>
						/// Returns false and the type's default when the id is absent; for the
						/// interface types used here that default is null.
						/// </summary>
						public bool TryGetValue(tKey id, out tValue value)
						{
							if (m_Dictionary.ContainsKey(id))
							{
								value = m_Dictionary[id];
								return true;
							}
                    
							value = default(tValue);
							return false;
						}

					#endregion ISystemItemCollection members

					#region Constructors

						/// <summary>
						/// A null sequence gives an empty collection. A duplicate Id makes
						/// Dictionary.Add throw before the item reaches the list, so the
						/// constructor fails as a whole.
						/// </summary>
						public SystemItemCollection(IEnumerable<tValue> values)
						{
							if (values != null)
							{
								foreach (tValue value in values)
								{
									// The cast always holds because of the tValue constraint.
									ISystemItem<tKey> item = (ISystemItem<tKey>)value;
									m_Dictionary.Add(item.Id, value);
									m_Collection.Add(value);
								}
							}
						}

					#endregion Constructors
				}

			#endregion class SystemItemCollection<tKey, tValue>

			#region class SystemItem<T>

				/// <summary>
				/// Immutable id and description pair.
				/// </summary>
				private sealed class SystemItem<T>: ISystemItem<T> 
				{
					#region Fields

						private readonly T m_Id;
						private readonly string m_Description;

					#endregion Fields

					#region ISystemItem Members

						public T Id
						{
							get	{return m_Id;}
						}

						public string Description
						{
							get	{return m_Description;}
						}

					#endregion ISystemItem Members

					#region Constructors

						public SystemItem(T id, string description)
						{
							m_Id = id;
							m_Description = description;
						}

					#endregion Constructors
				}

			#endregion class SystemItem<T>

			#region class SignalViewConfigProvider

				/// <summary>
				/// Reads the inspections folder once, at construction, from the Dir attribute of
				/// root/SignalView in vcs_servers.xml.
				/// </summary>
				private class SignalViewConfigProvider : ISignalViewConfig
				{
					#region Constants

						private const string SIGNAL_VIEW_XPATH_FORMAT = "root/SignalView/@Dir";

					#endregion Constants

					#region Fields

						private readonly string m_InspectionsFolder;
					
					#endregion Fields

					#region ISignalViewConfig Members

						public string InspectionsFolder
						{
							get { return m_InspectionsFolder; }
						}

					#endregion ISignalViewConfig Members

					#region Constructors

						public SignalViewConfigProvider()
						{
							string filePath = Path.Combine(ScadaInstallInfoProvider.Info.Pathes.RootCfg, VCS_SERVERS_FILE_NAME);
							XmlDocument xmlConfig = new XmlDocument();
							xmlConfig.XmlResolver = null;
							xmlConfig.Load(filePath);

							XmlNode xmlNode = xmlConfig.SelectSingleNode(SIGNAL_VIEW_XPATH_FORMAT);
							// The XPath selects an attribute node, hence the cast. If the
							// attribute is absent, xmlNode is null and reading Value throws, which
							// SystemConfigProvider.SignalViewConfig catches and reports.
							XmlAttribute xmlAttribute = (XmlAttribute)xmlNode;
							m_InspectionsFolder = xmlAttribute.Value;
						}

					#endregion Constructors
				}

			#endregion class SignalViewConfigProvider

			#region class SingleMachineViewConfigProvider

			/// <summary>
			/// Holds page-view settings for single-machine screens, parsed once from a file fetched
			/// from the server's methodics folder. Every public member first calls
			/// CheckSingleMachineViewConfig, so whichever member is read first triggers the load.
			/// </summary>
			private class SingleMachineViewConfigProvider : ISingleMachineViewConfig
			{
				#region Constants

					private const string METHODIC_CONFIG_FILENAME = "VCS_DPView.xml";
						
					private const string CUSTOM_VIEWS_ENABLED_XPATH = "root/Views/@Enabled";
					private const string SHOW_TACHO_PARAMETERS_XPATH = "root/Views/MachineViews/@ShowTachoParameters";
					private const string SHOW_TOP_MACHINE_RECOMMENDATION_XPATH = "root/Views/MachineViews/@ShowTopMachineRecommendation";
					private const string MACHINE_VIEWS_XPATH = "root/Views/MachineViews/MachineView";

					private const string MACHINE_CONFIGS_XPATH = "root/PD_Control_Cfg";

					private const string MACHINE_PAGE_VIEW_CONFIGS_XPATH  = "DataPage";
					private const string MACHINE_PAGE_VIEW_CONTROL_CONFIG_XPATH  = "Control_Cfg";

					private const string SHOP_ID_ATTRIBUTE = "ShopID";
					private const string MACHINE_NUM_ATTRIBUTE = "MachineNum";
					private const string NAME_ATTRIBUTE = "Name";
					private const string CLASS_FULL_NAME_ATTRIBUTE = "ClassFullName";
					private const string MANAGED_ATTRIBUTE = "Managed";

				#endregion Constants

				#region Fields

					/// <summary>
					/// Maps shop id, machine number and page name to that page's Control_Cfg node;
					/// the first entry for a key wins.
					/// </summary>
					private readonly Dictionary<MachinePageViewID, XmlNode> m_MachinePageViewsConfig;
					private readonly object m_CheckSingleMachineViewConfigLock;
					private readonly ScadaControllerProxy m_SystemController;

					/// <summary>
					/// Set only after LoadSingleMachineViewConfig returns. If loading throws, this
					/// stays false and the next access tries again.
					/// </summary>
					private bool m_ConfigLoaded;

					private UserControlPageViewConfig[] m_MachinePageViews;
					private bool m_ShowTachoParameters;
					private bool m_ShowTopMachineRecommendation;

				#endregion Fields

				#region Lazy Loading

					/// <summary>
					/// Double-checked: the first test avoids the lock once the config is loaded,
					/// and the second stops a thread that waited on the lock from loading again.
					/// </summary>
					private void CheckSingleMachineViewConfig()
					{
						if (!m_ConfigLoaded)
						{
							lock (m_CheckSingleMachineViewConfigLock)
							{
								if (!m_ConfigLoaded)
								{
									LoadSingleMachineViewConfig();
									m_ConfigLoaded = true;
								}
							}
						}
					}
				
					private void LoadSingleMachineViewConfig()
					{
						// Resets the three settings to defaults first, so they hold even when the
						// file turns custom views off: tacho parameters hidden, top recommendation
						// shown, no page views. Nothing in this method catches exceptions, so a
						// malformed file propagates to the caller.
						m_ShowTachoParameters = false;
						m_ShowTopMachineRecommendation = true;
						m_MachinePageViews = null;

						// Файл с настройками методики получить с сервера
						byte[] binaryConfig = m_SystemController.LoadAstdFileFromServer(ServerDataFileTypes.MethodicsFolder, METHODIC_CONFIG_FILENAME);

						// Преобразовать конфигурационный файл в объект XmlDocument
						XmlDocument xmlConfig = new XmlDocument();
						xmlConfig.XmlResolver = null;
						// A null download makes the MemoryStream constructor throw
						// ArgumentNullException.
						using (MemoryStream xmlConfigStream = new MemoryStream(binaryConfig))
						{
							xmlConfig.Load(xmlConfigStream);
                
							// получить список MachineView нам заранее известно, что он есть всегда
							XmlNodeList machines = xmlConfig.SelectNodes(MACHINE_VIEWS_XPATH);

							// узнать настроены ли кастомные вьюшки
							bool customViewsEnabled = false;
							// Enabled is an attribute on root/Views; if it is absent or
							// unparseable, customViewsEnabled stays false.
							XmlNode customViewsEnabledNode = xmlConfig.SelectSingleNode(CUSTOM_VIEWS_ENABLED_XPATH);
							if (customViewsEnabledNode != null)
							{
								bool.TryParse(customViewsEnabledNode.Value, out customViewsEnabled);
							}

							// Without any MachineView node, or unless Enabled parses as true, the
							// defaults stay and m_MachinePageViewsConfig is left empty.
							// GetMachinePageViewConfig then returns null for every key.
							if (machines.Count <= 0 || !customViewsEnabled)
							{
								// нет вью таких вьюшек ... не назначаем этот конфиг сдесь
								return;
							}

							XmlNode showTachoParametersNode = xmlConfig.SelectSingleNode(SHOW_TACHO_PARAMETERS_XPATH);
							if (showTachoParametersNode != null)
							{
								// bool.TryParse accepts only true or false, in any letter case,
								// and sets its output to false on failure. An unparseable value
								// therefore turns a setting off even where its default was true.
								bool.TryParse(showTachoParametersNode.Value, out m_ShowTachoParameters);
							}
							
							XmlNode showTopMachineRecommendationNode = xmlConfig.SelectSingleNode(SHOW_TOP_MACHINE_RECOMMENDATION_XPATH);
							if (showTopMachineRecommendationNode != null)
							{
								// The default true survives only when the attribute is absent;
								// values such as yes or 1 give false.
								bool.TryParse(showTopMachineRecommendationNode.Value, out m_ShowTopMachineRecommendation);
							}
							
							List<UserControlPageViewConfig> pageViews = new List<UserControlPageViewConfig>(machines.Count);

							// A MachineView is skipped unless it has Name, ClassFullName and a
							// Managed value that parses as a boolean. Managed="True" is accepted;
							// Managed="yes" drops the entry.
							foreach (XmlNode machineNode in machines)
							{
								XmlAttribute nodeAttribute = machineNode.Attributes[NAME_ATTRIBUTE];
								if (nodeAttribute == null)
								{
									continue;
								}

								string name = nodeAttribute.Value;
                        
								// получить имя дочернего класса
								XmlAttribute classNameAttribute = machineNode.Attributes[CLASS_FULL_NAME_ATTRIBUTE];
								if (classNameAttribute == null)
								{
									continue;
								}

								string classFullName = classNameAttribute.Value;
                        
								// запомнить свойство, которое определяет, будет ли объект загружаться из текущей сборки
								XmlAttribute managedAttribute = machineNode.Attributes[MANAGED_ATTRIBUTE];
								if (managedAttribute == null)
								{
									continue;
								}

								// значение по умолчанию FALSE
								bool managed = false;
								if (!bool.TryParse(managedAttribute.Value, out managed))
								{
									continue;
								}

								// добавить имя очередного UserControl в массив
								pageViews.Add(new UserControlPageViewConfig(name, classFullName, managed));
							}

							// Array of the accepted entries; it is empty if every node was
							// skipped.
							m_MachinePageViews = pageViews.ToArray();

							// Sample XML
							// <!--Индивидуальные настройки контроллер~ов-->
							// <PD_Control_Cfg ShopID="70001" MachineNum="70001">
							//  <DataPage Name="DPMill">
							//		<Control_Cfg />
							//  </DataPage>
							//  <DataPage Name="DPOscillogram">
							//		<Control_Cfg />
							//  </DataPage>
							//  <DataPage Name="DPTrend">
							//		<Control_Cfg />
							//  </DataPage>
							// </PD_Control_Cfg>
      
							machines = xmlConfig.SelectNodes(MACHINE_CONFIGS_XPATH);

							// The dictionary is readonly, so it is cleared rather than replaced,
							// dropping anything from an earlier load.
							m_MachinePageViewsConfig.Clear();
	
							foreach (XmlNode machineConfig in machines)
							{
								XmlAttribute shopIDAttribute = machineConfig.Attributes[SHOP_ID_ATTRIBUTE];
								if (shopIDAttribute == null)
								{
									continue;
								}

								uint shopID = 0;
								// Both ids must parse as a uint; a non-numeric or out-of-range
								// value skips the whole PD_Control_Cfg block.
								if (!uint.TryParse(shopIDAttribute.Value, out shopID))
								{
                                    continue;
								}
                                
								XmlAttribute machineNumAttribute = machineConfig.Attributes[MACHINE_NUM_ATTRIBUTE];
								if (machineNumAttribute == null)
								{
									continue;
								}

								uint machineNum = 0;
								if (!uint.TryParse(machineNumAttribute.Value, out machineNum))
								{
                                    continue;
								}
                                

								// найти страницы для MachineView и определить конфигурация для каждого
								XmlNodeList configs = machineConfig.SelectNodes(MACHINE_PAGE_VIEW_CONFIGS_XPATH);

								foreach (XmlNode config in configs)
								{
									XmlAttribute nameAttribute = config.Attributes[NAME_ATTRIBUTE];
									if (nameAttribute == null)
									{
										continue;
									}

									string name = nameAttribute.Value;

									MachinePageViewID pageViewID = new MachinePageViewID(shopID, machineNum, name);
									// For duplicates of the same shop, machine and page name, the
									// first one read is kept.
									if (m_MachinePageViewsConfig.ContainsKey(pageViewID))
									{
										// существует такой id
										continue;
									}

									// Stores the Control_Cfg child, or null when the page has
									// none. A stored null and a missing key both reach callers as
									// null.
									m_MachinePageViewsConfig.Add(pageViewID, config.SelectSingleNode(MACHINE_PAGE_VIEW_CONTROL_CONFIG_XPATH));
								}
							}
						}
					}

				#endregion Lazy Loading

				#region ISingleMachineViewConfig Members

					public UserControlPageViewConfig[] MachinePageViewsConfig
					{
						get 
						{
							CheckSingleMachineViewConfig();
							return m_MachinePageViews;
						}
					}

					/// <summary>
					/// Builds the same composite key used at load time and returns null if nothing
					/// matches.
					/// </summary>
					public XmlNode GetMachinePageViewConfig(uint shopID, uint machineNum, string name)
					{
						CheckSingleMachineViewConfig();

						MachinePageViewID pageViewID = new MachinePageViewID(shopID, machineNum, name);
						XmlNode result = null;

						m_MachinePageViewsConfig.TryGetValue(pageViewID, out result);

						return result;
					}

					public bool ShowTachoParameters
					{
						get
						{
							CheckSingleMachineViewConfig();
							return m_ShowTachoParameters;
						}
					}

					public bool ShowTopMachineRecommendation
					{
						get
						{
							CheckSingleMachineViewConfig();
							return m_ShowTopMachineRecommendation;
						}
					}

				#endregion ISingleMachineViewConfig Members

				#region Constructors

					public SingleMachineViewConfigProvider(ScadaControllerProxy systemController)
					{
						m_SystemController = systemController;
						m_MachinePageViewsConfig = new Dictionary<MachinePageViewID, XmlNode>();
						m_CheckSingleMachineViewConfigLock = new object();
						m_ConfigLoaded = false;
					}

				#endregion Constructors
			}
			
			#endregion class SingleMachineViewConfigProvider

			#region class SystemHandbooksProvider

				/// <summary>
				/// Serves the fixed server handbooks, each loaded by its HandbookTypes value on
				/// first read and kept. A name indexer maps well-known names to those properties
				/// and sends any other name to a one-time load of every handbook from the server.
				/// </summary>
				private sealed class SystemHandbooksProvider : ISystemHandbooks
				{
					#region Constants

						/// <summary>
						/// Names accepted by the indexer. C# switch on strings compares exactly, so
						/// letter case must match.
						/// </summary>
						private const string UNIT_TYPES_HANBOOK_NAME = "unit_type_info";
						private const string MACHINE_STATES_HANBOOK_NAME = "asset_state_info";
						private const string MACHINE_REGIMES_HANBOOK_NAME = "asset_regime_info";
						private const string ELEMENT_DIAGNOSES_HANBOOK_NAME = "element_diagnosis_info";
						private const string MACHINE_RECOMMENDATIONS_HANBOOK_NAME = "asset_recomendation_info";
						private const string SDKO_STATES_HANBOOK_NAME = "sdko_state_info";
						private const string PARAMETER_STATES_HANBOOK_NAME = "parameter_state_info";
						private const string REGION_STATES_HANBOOK_NAME = "region_state_info";
						private const string DIAGNOSIS_SEVERITIES_HANBOOK_NAME = "diagnosis_severity_info";
						private const string VIBRATION_TECH_STATES_HANBOOK_NAME = "vibration_tech_states_info";
						private const string ECOLOGY_TECH_STATES_HANBOOK_NAME = "ecology_tech_states_info";
						private const string ENERGY_EFICIENCY_TECH_STATES_HANBOOK_NAME = "energy_eficiency_tech_states_info";
						private const string MACHINE_STEADY_MODES_HANBOOK_NAME = "machine_steady_mode_info";

					#endregion Constants

					#region Fields

						private readonly object m_MachineStatesLock = new object();
						private readonly object m_MachineRegimesLock = new object();
						private readonly object m_SdkoStatesLock = new object();
						private readonly object m_ParameterStatesLock = new object();
						private readonly object m_RegionStatesLock = new object();
						private readonly object m_UnitTypesLock = new object();
						private readonly object m_RecommendationsLock = new object();
						private readonly object m_DiagnosesLock = new object();
						private readonly object m_MessagesLock = new object();
						private readonly object m_DiagnosisSeveritiesLock = new object();
						private readonly object m_VibrationTechStatesLock = new object();
						private readonly object m_EcologyTechStatesLock = new object();
						private readonly object m_EnergyEficiencyTechStatesLock = new object();
						private readonly object m_MachineSteadyModesLock = new object();
						private readonly object m_CustomHandbooksLock = new object();
						
						private readonly ScadaControllerProxy m_SystemController;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_MachineStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_MachineRegimes;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_SdkoStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_ParameterStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_RegionStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_UnitTypes;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_Recommendations;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_Diagnoses;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_Messages;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_DiagnosisSeverities;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_VibrationTechStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_EcologyTechStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_EnergyEficiencyTechStates;
						private ISystemItemCollection<uint, ISystemHandbookItem> m_MachineSteadyModes;
						/// <summary>
						/// Handbooks by name for names outside the fixed list; created once by the
						/// indexer and never refreshed.
						/// </summary>
						private IDictionary<string, ISystemItemCollection<uint, ISystemHandbookItem>> m_CustomHandbooks;

					#endregion Fields

					#region ISystemHandbooks Members

						/// <summary>
						/// Each handbook property follows the same pattern: load by type on first
						/// read, keep the result, and stay null after a failed request so the next
						/// read asks again.
						/// </summary>
						public ISystemItemCollection<uint, ISystemHandbookItem> MachineStates
						{
							get
							{
								if (m_MachineStates == null)
								{
									lock (m_MachineStatesLock)
									{
										if (m_MachineStates == null)
										{
											m_MachineStates = LoadHandbookById(HandbookTypes.Machine);
										}
									}
								}
                    
								return m_MachineStates; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> MachineRegimes
						{
							get
							{
								if (m_MachineRegimes == null)
								{
									lock (m_MachineRegimesLock)
									{
										if (m_MachineRegimes == null)
										{
											m_MachineRegimes = LoadHandbookById(HandbookTypes.Regime);
										}
									}
								}
                    
								return m_MachineRegimes; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> SdkoStates
						{
							get
							{
								if (m_SdkoStates == null)
								{
									lock (m_SdkoStatesLock)
									{
										if (m_SdkoStates == null)
										{
											m_SdkoStates = LoadHandbookById(HandbookTypes.DataAcquisition);
										}
									}
								}
                    
								return m_SdkoStates; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> ParameterStates
						{
							get
							{
								if (m_ParameterStates == null)
								{
									lock (m_ParameterStatesLock)
									{
										if (m_ParameterStates == null)
										{
											m_ParameterStates = LoadHandbookById(HandbookTypes.Parameter);
										}
									}
								}
                    
								return m_ParameterStates; 
							}
						}
	    
						public ISystemItemCollection<uint, ISystemHandbookItem> RegionStates
						{
							get
							{
								if (m_RegionStates == null)
								{
									lock (m_RegionStatesLock)
									{
										if (m_RegionStates == null)
										{
											m_RegionStates = LoadHandbookById(HandbookTypes.Region);
										}
									}
								}
                    
								return m_RegionStates; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> UnitTypes
						{
							get
							{
								if (m_UnitTypes == null)
								{
									lock (m_UnitTypesLock)
									{
										if (m_UnitTypes == null)
										{
											m_UnitTypes = LoadHandbookById(HandbookTypes.Unit);
										}
									}
								}

								return m_UnitTypes;
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> Recommendations
						{
							get
							{
								if (m_Recommendations == null)
								{
									lock (m_RecommendationsLock)
									{
										if (m_Recommendations == null)
										{
											m_Recommendations = LoadHandbookById(HandbookTypes.Recommendation);
										}
									}
								}
                    
								return m_Recommendations; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> Diagnoses
						{
							get
							{
								if (m_Diagnoses == null)
								{
									lock (m_DiagnosesLock)
									{
										if (m_Diagnoses == null)
										{
											m_Diagnoses = LoadHandbookById(HandbookTypes.Diagnosis);
										}
									}
								}
                    
								return m_Diagnoses; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> Messages
						{
							get
							{
								if (m_Messages == null)
								{
									lock (m_MessagesLock)
									{
										if (m_Messages == null)
										{
											m_Messages = LoadHandbookById(HandbookTypes.Message);
										}
									}
								}
                    
								return m_Messages; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> DiagnosisSeverities
						{
							get
							{
								if (m_DiagnosisSeverities == null)
								{
									lock (m_DiagnosisSeveritiesLock)
									{
										if (m_DiagnosisSeverities == null)
										{
											m_DiagnosisSeverities = LoadHandbookById(HandbookTypes.DiagnosisSeverity);
										}
									}
								}
                    
								return m_DiagnosisSeverities; 
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> VibrationTechStates
						{
							get
							{
								if (m_VibrationTechStates == null)
								{
									lock (m_VibrationTechStatesLock)
									{
										if (m_VibrationTechStates == null)
										{
											m_VibrationTechStates = LoadHandbookById(HandbookTypes.VibrationTechState);
										}
									}
								}
                    
								return m_VibrationTechStates;
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> EcologyTechStates
						{
							get
							{
								if (m_EcologyTechStates == null)
								{
									lock (m_EcologyTechStatesLock)
									{
										if (m_EcologyTechStates == null)
										{
											m_EcologyTechStates = LoadHandbookById(HandbookTypes.EcologyTechState);
										}
									}
								}
                    
								return m_EcologyTechStates;
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> EnergyEficiencyTechStates
						{
							get
							{
								if (m_EnergyEficiencyTechStates == null)
								{
									lock (m_EnergyEficiencyTechStatesLock)
									{
										if (m_EnergyEficiencyTechStates == null)
										{
											m_EnergyEficiencyTechStates = LoadHandbookById(HandbookTypes.EnergyEfficiencyTechState);
										}
									}
								}
                    
								return m_EnergyEficiencyTechStates;
							}
						}

						public ISystemItemCollection<uint, ISystemHandbookItem> MachineSteadyModes
						{
							get
							{
								if (m_MachineSteadyModes == null)
								{
									lock (m_MachineSteadyModesLock)
									{
										if (m_MachineSteadyModes == null)
										{
											m_MachineSteadyModes = LoadHandbookById(HandbookTypes.MachineSteadyMode);
										}
									}
								}
                    
								return m_MachineSteadyModes;
							}
						}

						/// <summary>
						/// Known names return the matching property. Any other name reaches
						/// default, which builds m_CustomHandbooks from GetAllHandbooks on first
						/// use and then looks the name up there; an unknown name returns null. If
						/// that request fails, the dictionary stays empty, and later lookups of
						/// other names return null without asking the server again.
						/// </summary>
						public ISystemItemCollection<uint, ISystemHandbookItem> this[string handbookName]
						{
							get 
							{
								// На основе имени выбираем справочник
								switch (handbookName)
								{
									case UNIT_TYPES_HANBOOK_NAME:
										return UnitTypes;
                      
									case MACHINE_STATES_HANBOOK_NAME:
										return MachineStates;
                        
									case MACHINE_REGIMES_HANBOOK_NAME:
										return MachineRegimes;
                        
									case ELEMENT_DIAGNOSES_HANBOOK_NAME:
										return Diagnoses;
                        
									case MACHINE_RECOMMENDATIONS_HANBOOK_NAME:
										return Recommendations;
                        
									case SDKO_STATES_HANBOOK_NAME:
										return SdkoStates;
                        
									case PARAMETER_STATES_HANBOOK_NAME:
										return ParameterStates;
                        
									case REGION_STATES_HANBOOK_NAME:
										return RegionStates;
                        
									case DIAGNOSIS_SEVERITIES_HANBOOK_NAME:
										return DiagnosisSeverities;

									case VIBRATION_TECH_STATES_HANBOOK_NAME:
										return VibrationTechStates;
                        
									case ECOLOGY_TECH_STATES_HANBOOK_NAME:
										return EcologyTechStates;

									case ENERGY_EFICIENCY_TECH_STATES_HANBOOK_NAME:
										return EnergyEficiencyTechStates;

									case MACHINE_STEADY_MODES_HANBOOK_NAME:
										return MachineSteadyModes;

									default:
										if (m_CustomHandbooks == null)
										{
											lock (m_CustomHandbooksLock)
											{
												if (m_CustomHandbooks == null)
												{
													m_CustomHandbooks = new SortedDictionary<string, ISystemItemCollection<uint, ISystemHandbookItem>>();
													// One request for all handbooks, made while holding
													// m_CustomHandbooksLock.
													IDictionary<string, Sdko2StateRecordDO[]> allHandbooks = m_SystemController.GetAllHandbooks();
													if (allHandbooks != null)
													{
														ISystemItemCollection<uint, ISystemHandbookItem> systemItems = null;
														foreach (KeyValuePair<string, Sdko2StateRecordDO[]> handbook in allHandbooks)
														{
															systemItems = null;
															if (handbook.Value != null)
															{
																systemItems = new SystemItemCollection<uint, ISystemHandbookItem>(GetSystemHandbookItems(handbook.Value));
															}
															// An entry whose record array is null is stored with
															// a null collection, so looking up its name returns
															// null.
															m_CustomHandbooks.Add(handbook.Key, systemItems);
														}
													}
												}
											}
										}
										break;
								}

								ISystemItemCollection<uint, ISystemHandbookItem> handbookItems;
								// Reached only for names outside the fixed list; known names have
								// already returned from the switch.
								m_CustomHandbooks.TryGetValue(handbookName, out handbookItems);
								return handbookItems;
							}
						}

						/// <summary>
						/// Lazy iterator consumed by the collection constructor.
						/// </summary>
						private static IEnumerable<ISystemHandbookItem> GetSystemHandbookItems(Sdko2StateRecordDO[] sdko2StateRecords)
						{
							foreach (Sdko2StateRecordDO sdko2StateRecord in sdko2StateRecords)
							{
								yield return new SystemHandbookItemProvider(sdko2StateRecord);
							}
						}

						/// <summary>
						/// Wraps each record in a SystemHandbookItemProvider. The record IDs must
						/// be distinct, or the collection constructor throws.
						/// </summary>
						private ISystemItemCollection<uint, ISystemHandbookItem> LoadHandbookById(HandbookTypes id)
						{
							Sdko2StateRecordDO[] result = m_SystemController.GetHandbooks(id);

							if (result == null)
							{
								return null;
							}

							int statesCount = result.Length;
							List<ISystemHandbookItem> states = new List<ISystemHandbookItem>(statesCount);

							for (int i = 0; i < statesCount; i++)
							{
								states.Add(new SystemHandbookItemProvider(result[i]));
							}
						
							return new SystemItemCollection<uint, ISystemHandbookItem>(states);
						}

					#endregion ISystemHandbooks Members

					#region Constructors

						public SystemHandbooksProvider(ScadaControllerProxy scadaController)
						{
							m_SystemController = scadaController;
						}

					#endregion Constructors
				}

			#endregion class SystemHandbooksProvider

			#region class SystemHandbookItemProvider

				/// <summary>
				/// Read-only view of one handbook record.
				/// </summary>
				private sealed class SystemHandbookItemProvider: ISystemHandbookItem
				{
					#region Fields
				
						private readonly Sdko2StateRecordDO m_State;

					#endregion Fields

					#region ISystemHandbookItem Members

						public uint Id
						{
							get { return m_State.ID; }
						}

						public string Description
						{
							get	{ return m_State.Description; }
						}

						public string ShortDescription
						{
							get	{ return m_State.ShortDescription; }
						}

						public int ColorRefFont
						{
							// Color.ToArgb packs alpha, red, green and blue into one int: opaque
							// red, FF FF 00 00, gives -65536.
							get	{ return m_State.ColorRefFont.ToArgb(); }
						}

						public int ColorRefBackground
						{
							get	{ return m_State.ColorRefBackground.ToArgb(); }
						}

					#endregion ISystemHandbookItem Members

					#region Constructors
				
						public SystemHandbookItemProvider(Sdko2StateRecordDO state)
						{
							m_State = state;
						}

					#endregion Constructors
				}

			#endregion class SystemHandbookItemProvider

			#region class TachoPointConfigProvider

				/// <summary>
				/// Wraps one tacho point. Its parameters come from the shared cache by the point's
				/// LogicNumber on first read, and a failed request leaves them null for a retry.
				/// </summary>
				private sealed class TachoPointConfigProvider: ITachoPointConfig 
				{
					#region Fields
				
						private readonly object m_ParametersLock = new object();

						private readonly Sdko2TachoPointDO m_TachoPoint;
						private readonly ParametersCache m_ParametersCache;
						private ISystemItemCollection<long, IParameterConfig> m_ParametersConfig;

					#endregion Fields

					#region ITachoPointConfig Members

						public uint Id
						{
							get { return m_TachoPoint.LogicNumber; }
						}

						public string Description
						{
							get { return m_TachoPoint.Description; }
						}

						public string Suffix
						{
							get { return m_TachoPoint.Suffix; }
						}

						public ISystemItemCollection<long, IParameterConfig> Parameters
						{
							get 
							{
								if (m_ParametersConfig == null)
								{
									lock(m_ParametersLock)
									{
										if (m_ParametersConfig == null)
										{
											m_ParametersConfig = m_ParametersCache.GetTachoPointParameters(Id);
										}
									}
								}

								return m_ParametersConfig;
							}
						}

						public IList<Sdko2DeviceMap> DeviceMaps
						{
							get { return m_TachoPoint.DeviceMaps; }
						}

					#endregion ITachoPointConfig Members

					#region Constructors
				
						public TachoPointConfigProvider(Sdko2TachoPointDO tachoPoint, ParametersCache parametersCache)
						{
							m_TachoPoint = tachoPoint;
							m_ParametersCache = parametersCache;
						}

					#endregion Constructors
				}

			#endregion class TachoPointConfigProvider

			#region class VibroChannelConfigProvider

				/// <summary>
				/// Wraps one channel of a vibro point. Its Id is the direction cast to uint, so a
				/// point's channels are keyed by direction, and two channels with the same
				/// direction make the point's collection throw.
				/// </summary>
				private sealed class VibroChannelConfigProvider: IVibroChannelConfig 
				{
					#region Fields
				
						private readonly object m_ParametersLock = new object();

						private readonly Sdko2VibroChannelDO m_VibroChannel;
						private readonly ParametersCache m_ParametersCache;
						private ISystemItemCollection<long, IParameterConfig> m_ParametersConfig;
						private readonly IVibroPointConfig m_VibroPoint;

					#endregion Fields

					#region IVibroChannelConfig Members

						public uint Id
						{
							get { return (uint) m_VibroChannel.Direction; }
						}

						public string Description
						{
							get { return m_VibroChannel.Description; }
						}

						public DirectionTypes Direction 
						{
							get { return m_VibroChannel.Direction; }
						}

						public UnitTypes UnitType
						{
							get { return m_VibroChannel.UnitType; }
						}

						public ISystemItemCollection<long, IParameterConfig> Parameters
						{
							get
							{
								if (m_ParametersConfig == null)
								{
									lock(m_ParametersLock)
									{
										if (m_ParametersConfig == null)
										{
											// Parameters are requested for the owning point's
											// number and this channel's direction, through the
											// machine's shared cache.
											m_ParametersConfig = m_ParametersCache.GetVibroPointParameters(m_VibroPoint.Id, m_VibroChannel.Direction);
										}
									}
								}

								return m_ParametersConfig;
							}
						}

						public Sdko2DeviceMap DeviceMap
						{
							get { return m_VibroChannel.DeviceMap; }
						}

						public IVibroPointConfig VibroPoint
						{
							get { return m_VibroPoint; }
						}

					#endregion IVibroChannelConfig Members

					#region Constructors
				
						public VibroChannelConfigProvider(IVibroPointConfig vibroPoint, Sdko2VibroChannelDO vibroChannel, ParametersCache parametersCache)
						{
							m_VibroPoint = vibroPoint;
							m_VibroChannel = vibroChannel;
							m_ParametersCache = parametersCache;
						}

					#endregion Constructors
				}

			#endregion class VibroChannelConfigProvider

			#region class VibroPointConfigProvider

				/// <summary>
				/// Wraps one vibro point. Its channels come from the point data already fetched, so
				/// reading them makes no server request.
				/// </summary>
				private sealed class VibroPointConfigProvider: IVibroPointConfig 
				{
					#region Fields
				
						private readonly object m_VibroChannelsLock = new object();

						private readonly Sdko2VibroPointDO m_VibroPoint;
						private readonly ParametersCache m_ParametersCache;
						private ISystemItemCollection<uint, IVibroChannelConfig> m_VibroChannelsConfig;
						private readonly IMachineElementConfig m_MachineElement;

					#endregion Fields

					#region IVibroPointConfig Members

						public uint Id
						{
							get { return m_VibroPoint.LogicNumber; }
						}

						public string Description
						{
							get { return m_VibroPoint.Description; }
						}

						public string Suffix
						{
							get { return m_VibroPoint.Suffix; }
						}

						public ISystemItemCollection<uint, IVibroChannelConfig> Channels
						{
							get
							{
								if (m_VibroChannelsConfig == null)
								{
									lock (m_VibroChannelsLock)
									{
										// Convert from Sdko2VibroChannelDO classes to IVibroChannelConfig classes
										if (m_VibroChannelsConfig == null)
										{
											m_VibroChannelsConfig = LoadVibroChannelsConfig();
										}
									}
								}
                        
								return m_VibroChannelsConfig;
							}
						}

						/// <summary>
						/// A null channel list gives null, leaving Channels unset. Each channel
						/// gets this point as parent and the shared cache.
						/// </summary>
						private ISystemItemCollection<uint, IVibroChannelConfig> LoadVibroChannelsConfig()
						{
							if (m_VibroPoint.Channels == null)
							{
								return null;
							}

							int vibroChannelsCount = m_VibroPoint.Channels.Count;
							List<IVibroChannelConfig> vibroChannels = new List<IVibroChannelConfig>(vibroChannelsCount);

							for (int i = 0; i < vibroChannelsCount; i++)
							{
								vibroChannels.Add(new VibroChannelConfigProvider(this, m_VibroPoint.Channels[i], m_ParametersCache));
							}
						
							return new SystemItemCollection<uint, IVibroChannelConfig>(vibroChannels);
						}

						public IMachineElementConfig MachineElement
						{
							get { return m_MachineElement; }
						}

					#endregion IVibroPointConfig Members

					#region Constructors

						public VibroPointConfigProvider(IMachineElementConfig machineElement, Sdko2VibroPointDO vibroPoint, ParametersCache parametersCache)
						{
							m_MachineElement = machineElement;
							m_VibroPoint = vibroPoint;
							m_ParametersCache = parametersCache;
						}

					#endregion Constructors
				}

			#endregion class VibroPointConfigProvider


		#endregion Private Classes
	}
}
