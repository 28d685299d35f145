/*
 * Mutable holder for the settings parsed from the command line, which Program reads when starting
 * the viewer. No property checks its value, because ParametersLoader does the validation.
 */
namespace Zenledor.TrendsViewer
{
	internal class TrendsViewerConfig
	{
		private string m_ConnectionServerName;
		/// <summary>
		/// This stays 0 when the server is local, because the port is parsed only for remote hosts.
		/// </summary>
		private ushort m_ConnectionServerPort;
		private uint m_ShopID;
		private uint m_MachineNum;
		private uint m_FamilyID;
		private string m_Language;
		private string m_TrendFilesFolder;

		public string ConnectionServerName
		{
			get { return m_ConnectionServerName; }
			set { m_ConnectionServerName = value; }
		}

		public ushort ConnectionServerPort
		{
			get { return m_ConnectionServerPort; }
			set { m_ConnectionServerPort = value; }
		}

		public uint ShopID
		{
			get { return m_ShopID; }
			set { m_ShopID = value; }
		}

		public uint MachineNum
		{
			get { return m_MachineNum; }
			set { m_MachineNum = value; }
		}

		public uint FamilyID
		{
			get { return m_FamilyID; }
			set { m_FamilyID = value; }
		}

		public string Language
		{
			get { return m_Language; }
			set { m_Language = value; }
		}

		public string TrendFilesFolder
		{
			get { return m_TrendFilesFolder; }
			set { m_TrendFilesFolder = value; }
		}
	}
}
