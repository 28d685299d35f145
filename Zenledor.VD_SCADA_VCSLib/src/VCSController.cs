/*
 * Loads and saves a shared parameter-values XML file through the SCADA facade, builds a family
 * collection filtered by an XML node, and keeps a singleton cache of unconfirmed journal messages
 * per machine. The cache works in a fixed cycle: SelectShop subscribes to each machine's journal,
 * seeds the cache and starts a self-requeuing thread-pool poll. Each poll merges the current
 * messages and drops entries older than the view depth. ReleaseShop stops the poll, unsubscribes
 * and resets the state. All cache state is read and written under one lock object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Threading;
using System.Xml;
using System.IO;

using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib
{
	/// <summary>
	/// AstdParamValuesFileAccessor - класс для работы c файлом astd_paramvalues.xml.
	/// Файл astd_paramvalues.xml распространяется в составе обновлений для driv_tech, driv_tech_vcnc, 
	/// содержит в себе текущие значения параметров АСТД programatically_readable, controlled, archivable.
	/// Использование данных из этого файла в визуализации выполняется для отображения значений
	/// параметров этих типов на визуализации Шефу.
	/// </summary>
	public static class AstdParamValuesFileAccessor
	{
		/// <summary>
		/// Loading and saving both use this name, so an edited document is written back to the same
		/// server file it was read from.
		/// </summary>
		private const string ASTD_PARAMS_VALUES_FILE_NAME = "astd_paramvalues.xml";
		private const string XPATH_SELECT_SHOP_FORMAT = "/param_values/shops/shop[@id={0}]";
		/// <summary>
		/// Evaluated relative to a shop node, the union gathers the shop's own params together with
		/// the params of every machine under it.
		/// </summary>
		private const string XPATH_SELECT_ALL_SHOP_PARAMS = "(params/param)|(machines/machine/params/param)";


		/// <summary>
		/// The result is one of three things, an Exception, the matching shop XmlNode, or null when
		/// no shop matches; callers tell them apart with "as".
		/// </summary>
		public static object LoadShopXmlNode(SCADAController facade, uint shopID)
		{
			byte[] data = null;
			try
			{
				data = facade.LoadAstdFileFromServer(ServerDataFileTypes.sdftConfigurations, ASTD_PARAMS_VALUES_FILE_NAME);
			}
			catch (SCADAFacadeException ex)
			{
				// Facade failures are handed back to the caller as the result rather than
				// rethrown.
				return ex;
			}
			using (MemoryStream stream = new MemoryStream(data))
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, the parser does not fetch DTDs or external entities that the
				// document refers to.
				xmlDoc.XmlResolver = null;
				try
				{
					xmlDoc.Load(stream);
				}
				catch (XmlException ex)
				{
					return ex;
				}
				// The document is fully loaded in memory, so the returned node stays usable after
				// the stream is disposed.
				return xmlDoc.SelectSingleNode(string.Format(XPATH_SELECT_SHOP_FORMAT, shopID));
			}
		}

		/// <summary>
		/// Информация о кол-ве нужна для проверки. 
		/// Если файла нет или кол-во равно нулю, то Параметры часто должны быть недоступны.
		/// Если файл есть и кол-во <> 0, то Параметры часто должны быть доступны.
		/// </summary>
		public static bool IsParamValuesEditorEnabledForShop(SCADAController facade, uint shopID, out Exception exception)
		{
			// The out exception is non-null only when loading failed; a missing shop yields false
			// with a null exception.
			object res = LoadShopXmlNode(facade, shopID);
			exception = res as Exception;
			if (exception != null)
			{
				return false;
			}
			XmlNode shopNode = res as XmlNode;
			if (shopNode == null)
			{
				return false;
			}
			XmlNodeList nodes = shopNode.SelectNodes(XPATH_SELECT_ALL_SHOP_PARAMS);
			// For example, a shop with no params of its own and two machine params gives a count
			// of 2, so the result is true.
			return nodes.Count > 0;
		}

		/// <summary>
		/// The whole owner document of the attribute is saved, including every other shop. Callers
		/// edit the attribute in place and pass it here. The method returns null on success. Only
		/// SCADADataNotReadyException is returned; other exceptions propagate.
		/// </summary>
		public static Exception SaveParamValueToServer(SCADAController facade, XmlAttribute valueAttr)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				valueAttr.OwnerDocument.Save(stream);
				byte[] data = stream.ToArray();
				try
				{
					facade.SaveAstdFileToServer(ServerDataFileTypes.sdftConfigurations, ASTD_PARAMS_VALUES_FILE_NAME, data);
				}
				catch (SCADADataNotReadyException ex)
				{
					return ex;
				}
				return null;
			}		
		}
	}


	/// <summary>
	/// Holds one diagnostics reference; the getter returns null until the setter has been called.
	/// </summary>
	public class CurrentParamsED : ICurrentParamsED
	{
		private IExpressDiagnostics m_ED;

		public void SetCurrentParamsED(IExpressDiagnostics ED)
		{
			m_ED = ED;
		}

		public IExpressDiagnostics GetCurrentParamsED()
		{
			return m_ED;
		}
	}

	/// <summary>
	/// Класс отфильтрованного списка семейств.
	/// В нем присутствуют только те семейства из исходного списка, которые есть в сконфигурированном ED.
	/// При построении списка сохраняется порядок, с которым семейства перечисляются в ED.
	/// </summary>
	public class FilteredFamilies : ISystemItemCollection<uint, IFamilyConfig>
	{
		#region fields
		private Dictionary<uint, IFamilyConfig> m_Collection = new Dictionary<uint, IFamilyConfig>();
		IFamilyConfig m_FirstItem = null;
		#endregion

		#region properties

		public IFamilyConfig First
		{
			get
			{
				return m_FirstItem;
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// A null filter node leaves the collection empty and First null. A duplicate family id in
		/// the node makes Dictionary.Add throw ArgumentException.
		/// </summary>
		public FilteredFamilies(ISystemItemCollection<uint, IFamilyConfig> inputCollection, XmlNode filterFamilyNode)
		{
			if (filterFamilyNode != null)
			{
				int fId;
				IFamilyConfig family;
				XmlNodeList famList = filterFamilyNode.SelectNodes("family[@id]");

				foreach (XmlNode fNode in famList)
				{
					// When the id does not parse, TryParse leaves fId at 0, so family 0 is looked
					// up; negative values wrap when cast to uint.
					Int32.TryParse(fNode.Attributes["id"].Value, out fId);

					if (inputCollection.TryGetValue((uint)fId, out family))
					{
						m_Collection.Add((uint)fId, family);

						// First is the earliest family in node order that exists in the input; ids
						// that are not found are skipped.
						if (m_FirstItem == null)
						{
							m_FirstItem = family;
						}
					}
				}
			}

		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("FilteredFamilies: " + m_Collection.Count + " elem.");

			foreach (KeyValuePair<uint, IFamilyConfig> fPair in m_Collection)
			{
				sb.AppendFormat("{0}: {1}", fPair.Key, fPair.Value.Description);
				sb.AppendLine();
			}

			return sb.ToString();
		}

		public void DebugWrite(string msg)
		{
			return;
		}
		#endregion

		#region ISystemItemCollection<uint,IFamilyConfig> members

		public int Count
		{
			get { return m_Collection.Count; }
		}

		public IEnumerable<uint> Ids
		{
			get { return m_Collection.Keys; }
		}

		public bool Contains(uint id)
		{
			return m_Collection.ContainsKey(id);
		}

		/// <summary>
		/// The argument is used as a family id, not a position: this[5] returns the family with id
		/// 5 and throws KeyNotFoundException if it is absent.
		/// </summary>
		public IFamilyConfig this[int ndx]
		{
			get { return m_Collection[(uint)ndx]; }
		}

		public bool TryGetValue(uint id, out IFamilyConfig value)
		{
			return m_Collection.TryGetValue(id, out value);
		}

		#endregion
		#region IEnumerable<IFamilyConfig> Members

		public IEnumerator<IFamilyConfig> GetEnumerator()
		{
			return m_Collection.Values.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Collection.Values.GetEnumerator();
		}

		#endregion
	}

	public class ShopNonConfirmedMessagesCache
	{
		#region statics
		private static ShopNonConfirmedMessagesCache s_Instance = new ShopNonConfirmedMessagesCache();

		/// <summary>
		/// This shared empty map stands for "no shop selected"; the field is reassigned to it,
		/// never cleared.
		/// </summary>
		private static readonly Dictionary<uint, Dictionary<ulong, DateTime>> s_NonConfirmedMessagesEmptyColl =
			new Dictionary<uint, Dictionary<ulong, DateTime>>();
		#endregion

		#region constants

		const int GET_MESSAGES_DELAY_TIME_MS = 500;

		#endregion

		#region fields

		/// <summary>
		/// Maps machine number to a map from message id to the time the message state began.
		/// </summary>
		private Dictionary<uint, Dictionary<ulong, DateTime>> m_NonConfirmedMessages;

		private readonly object m_Guard;
		private SCADAController m_Facade;
		private readonly List<uint> m_AdviseIDs;
		private readonly ManualResetEvent m_StopPollingEvent;
		private bool m_MessageJournalIsUsed;
		private TimeSpan m_ViewDepth;

		#endregion

		#region events

		#region ServerError

		/// <summary>
		/// Raised on the caller's thread or on a pool thread, and always while m_Guard is held.
		/// </summary>
		public ServerErrorEventHandler ServerError;

		private void OnServerError(SCADAFacadeException ex)
		{
			ServerErrorEventHandler handler = this.ServerError;
			if (handler != null)
				handler(this, new ServerErrorEventArgs(ex));
		}

		#endregion

		#endregion

		#region constructors

		private ShopNonConfirmedMessagesCache()
		{
			m_Facade = null;
			m_AdviseIDs = new List<uint>();
			m_NonConfirmedMessages = s_NonConfirmedMessagesEmptyColl;
			m_Guard = new object();
			m_StopPollingEvent = new ManualResetEvent(false);
			m_MessageJournalIsUsed = false;
		}

		~ShopNonConfirmedMessagesCache()
		{
			ReleaseShop();
			m_StopPollingEvent.Close();
		}

		#endregion

		#region methods

		/// <summary>
		/// Each pass checks the stop event and polls under the lock. It then waits up to 500 ms and
		/// queues itself again, so one SelectShop keeps a single chain of passes running. A facade
		/// error returns without requeuing, which ends the chain.
		/// </summary>
		void GetMessagesThreadProc(object state)
		{
			if (m_StopPollingEvent.WaitOne(0, false))
				return;
			lock (m_Guard)
			{
				if (m_Facade != null)
				{
					foreach (uint adviseId in m_AdviseIDs)
					{
						Dictionary<ulong, MessageJournalItemDO> messages = null;
						try
						{
							messages = m_Facade.GetCurrentJournalMessages(adviseId);
						}
						catch (SCADAFacadeException ex)
						{
							OnServerError(ex);
							return;
						}

						CheckNonConfirmedMessages(messages);
					}

					DateTime serverLocalTime = new DateTime();
					try
					{
						serverLocalTime = m_Facade.GetAstdServerLocalTime();
					}
					catch (SCADAFacadeException ex)
					{
						OnServerError(ex);
						return;
					}

					DeleteOldMessages(serverLocalTime);
				}
			}
			// The timed wait doubles as the delay and the stop check; Set in ReleaseShop ends it
			// early.
			if (m_StopPollingEvent.WaitOne(GET_MESSAGES_DELAY_TIME_MS,false))
				return;
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetMessagesThreadProc));
		}

		private void CheckNonConfirmedMessages(Dictionary<ulong, MessageJournalItemDO> messages)
		{
			Dictionary<ulong, DateTime> machineMessages;
			foreach (KeyValuePair<ulong, MessageJournalItemDO> message in messages)
			{
				// Messages are grouped under the machine number cast to uint, creating an empty
				// group the first time a machine is seen.
				if (!m_NonConfirmedMessages.TryGetValue((uint)message.Value.MachineNum, out machineMessages))
				{
					machineMessages = new Dictionary<ulong, DateTime>();
					m_NonConfirmedMessages.Add((uint)message.Value.MachineNum, machineMessages);
				}
				// A confirm time at or before MinValue means unconfirmed, so the message is
				// recorded or refreshed; a confirmed one is removed.
				if (message.Value.StateConfirmTime <= DateTime.MinValue)
					machineMessages[message.Key] = message.Value.StateBeginTime;
				else
					machineMessages.Remove(message.Key);
			}
		}

		private void DeleteOldMessages(DateTime serverLocalTime)
		{
			// The cutoff is the server time minus the view depth; at 12:00 with a depth of 2
			// hours, messages that began before 10:00 are dropped.
			serverLocalTime -= m_ViewDepth;
			foreach (Dictionary<ulong, DateTime> machineMessages in m_NonConfirmedMessages.Values)
			{
				// The keys are copied because removing from a dictionary while enumerating it
				// throws.
				List<ulong> messageIDs = new List<ulong>(machineMessages.Keys);
				foreach (ulong messageID in messageIDs)
				{
					if (machineMessages[messageID] < serverLocalTime)
						machineMessages.Remove(messageID);
				}
			}
		}

		private void AdviseJournalMessages(IShopConfig shopConfig)
		{
			// подписываемся на нужные станки
			foreach (IMachineConfig machineCfg in shopConfig.Machines)
			{
				uint requestId = m_Facade.AdviseJournalMessages(shopConfig.Id, machineCfg.Id);
				m_AdviseIDs.Add(requestId);
			}
		}

		public void SetMessageJournalIsUsed(bool messJourIsUsed)
		{
			m_MessageJournalIsUsed = messJourIsUsed;
		}

		/// <summary>
		/// A previous shop must be released first, or this throws InvalidOperationException after
		/// the map has already been reset. With the journal disabled, it keeps the facade and
		/// returns without polling.
		/// </summary>
		public void SelectShop(SCADAController facade, IShopConfig shopConfig)
		{
			lock (m_Guard)
			{
				m_NonConfirmedMessages = s_NonConfirmedMessagesEmptyColl;
				if (m_Facade != null)
					throw new InvalidOperationException();
				m_Facade = facade;
				if (!m_MessageJournalIsUsed)
					return;
				try
				{
					AdviseJournalMessages(shopConfig);
					m_ViewDepth = m_Facade.GetMessageJournalViewDepth();
					m_NonConfirmedMessages = m_Facade.GetNonConfirmedJournalMessageIDs(shopConfig.Id, m_ViewDepth);
				}
				catch (SCADAFacadeException ex)
				{
					// ReleaseShop takes m_Guard again on the same thread, which Monitor allows. It
					// also sets the stop event, but the event is reset just below.
					ReleaseShop();
					OnServerError(ex);
				}
			}

			// The reset must come before queueing, or the first pass would see the event still set
			// and exit at once.
			m_StopPollingEvent.Reset();
			ThreadPool.QueueUserWorkItem(new WaitCallback(GetMessagesThreadProc));
		}

		public void ReleaseShop()
		{
			// The event is set before taking the lock so that a pass waiting in its delay exits; a
			// pass already holding the lock finishes first.
			m_StopPollingEvent.Set();
			lock (m_Guard)
			{
				foreach (uint requestId in m_AdviseIDs)
				{
					try
					{
						// IDs are added only after m_Facade is set, so a non-empty list implies a
						// facade.
						m_Facade.UnadviseJournalMessages(requestId);
					}
					catch (SCADAFacadeException ex)
					{
						OnServerError(ex);
					}
				}

				m_AdviseIDs.Clear();
				m_NonConfirmedMessages = s_NonConfirmedMessagesEmptyColl;
				m_Facade = null;
				m_ViewDepth = TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Returns false both for a machine with no entry and for one whose messages were all
		/// confirmed or aged out.
		/// </summary>
		public bool ContainsNonConfirmedMessages(uint machineNum)
		{
			Dictionary<ulong, DateTime> machineMessages;
			lock (m_Guard)
			{
				if (m_NonConfirmedMessages.TryGetValue(machineNum, out machineMessages))
				{
					return machineMessages.Count > 0;
				}
				return false;
			}
		}
		#endregion

		#region properties

		#region Instance

		public static ShopNonConfirmedMessagesCache Instance
		{
			get
			{
				return s_Instance;
			}
		}

		#endregion

		#endregion

	}

	public class MachinePageViewID : IEquatable<MachinePageViewID>
	{
		#region fields

		readonly uint m_ShopID;
		readonly uint m_MachineNum;
		readonly string m_Name;

		#endregion

		#region constructors

		public MachinePageViewID(uint shopID, uint machineNum, string name)
		{
			m_ShopID = shopID;
			m_MachineNum = machineNum;
			m_Name = name;
		}

		#endregion

		#region overrides

		/// <summary>
		/// Hashing requires a non-null name, while Equals compares names with == and accepts null.
		/// </summary>
		public override int GetHashCode()
		{
			return m_ShopID.GetHashCode() ^ m_MachineNum.GetHashCode() ^ m_Name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as MachinePageViewID);
		}


		#endregion

		#region methods

		#region IEquatable<MachinePageViewID> Members

		public bool Equals(MachinePageViewID other)
		{
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// This uses reference comparison because the class defines no == operator.
			if (other == null || this == null)
			{
				return false;
			}
			return m_ShopID == other.m_ShopID && m_MachineNum == other.m_MachineNum && m_Name == other.m_Name;
		}

		#endregion

		#endregion

	}

	/// <summary>
	/// Класс данных, описывающих конфигурацию вкладки визуализации на основе пользовательского контрола.
	/// </summary>
	public class UserControlPageViewConfig
	{
		/// <summary>
		/// Every field is set only in the constructor, so instances are immutable.
		/// </summary>
		private readonly string m_Name;
		private readonly string m_ClassFullName;
		private readonly bool m_Managed;

		public string Name
		{
			get { return m_Name; }
		}
		public string ClassFullName
		{
			get { return m_ClassFullName; }
		}
		public bool Managed
		{
			get { return m_Managed; }
		}

		public UserControlPageViewConfig(string name, string classFullName, bool managed)
		{
			m_Name = name;
			m_ClassFullName = classFullName;
			m_Managed = managed;
		}
	}
}
