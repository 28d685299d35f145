/*
 * Converts a set of version-30 SCADA configuration XML files into their version-31 form and writes
 * each result into a destination folder. ConvertFiles sorts the input files into categories and
 * converts the system configuration file first. Only if that succeeds does it convert the
 * inspection, formula, SAU collector, Modbus, facade and VCS files, in an order that puts the VCS
 * file last. Converting the system file reads the XML into m_Cfg30 and maps it into m_Cfg31 with
 * FillUpCfg31Structs. That step also fills the machine-to-model map, the per-model tag collections
 * and the shop ID, which every later converter depends on. Each output is built as text from
 * resource string templates, parsed again as XML and saved, and every file's result, warnings and
 * exception are gathered into a per-file report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Zenledor.TagConversionUtilsLib;
using System.Resources;
using System.Reflection;
using Zenledor.SCADA.ScadaCfgConverter.CfgStructs30;
using Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs;
using Zenledor.SCADA.ScadaCfgConverter.CfgStructs31;
using System.Globalization;
using System.IO;
using System.Xml.Schema;
using System.Threading;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace Zenledor.SCADA.ScadaCfgConverter
{
	/// <summary>
	/// The instance keeps the configuration trees and lookup tables in fields. ConvertFiles resets
	/// them at the start of each call, so one instance can run several conversions one after
	/// another. Two calls on the same instance must not overlap, because they would share and
	/// overwrite those fields.
	/// </summary>
	public class ConverterCfg_30_31 : ICfgConverter
	{
		#region Constant files names
		/// <summary>
		/// Short names are compared case-insensitively everywhere in this class. The system
		/// configuration file must be converted before any of the others, and the VCS file is
		/// sorted to the end of the processing list.
		/// </summary>
		const string CFG_FILE_NAME = "sdko2_config.xml";
		const string INSP_FILE_NAME = "svid2_inspection.xml";
		const string FCALC_FILE_NAME = "sdko2_fcalculator.xml";
		const string SAU_FILE_NAME = "sdko2_saucollector.xml";
		const string MODBUS_FILE_NAME = "sdko2_modbus.xml";
		const string FACADE_FILE_NAME = "sdko2_facade.xml";
		const string VCS_FILE_NAME = "vcs_servers.xml";

		#endregion

		#region Private fields

		/// <summary>
		/// The constructor fills this list once with the seven short file names. IsFileSupported
		/// and GetSupportedFiles read it, and nothing else changes it afterwards.
		/// </summary>
		List<string> m_SupportedFiles = new List<string>();

		// Dictionary to collect supported tags
		Dictionary<int, SortedDictionary<UInt16, Int64>> m_Tags = new Dictionary<int, SortedDictionary<UInt16, Int64>>();
		// Dictionary of machine models versus machines ID
		Dictionary<int, int> m_Machine2Models = new Dictionary<int, int>();
		// Dictionary of NODE_MODEL_INFO versus ELEMENT_MODEL for fast access
		Dictionary<int, ElementModelInfo> m_NodeModel2ElementModel = new Dictionary<int, ElementModelInfo>();

		// CFG structures for XML and traversing
		SDKO2_CONFIG_30 m_Cfg30 = null;
		/// <summary>
		/// ConvertFiles replaces both trees with fresh objects at the start of each call. The Read
		/// methods fill m_Cfg30 and FillUpCfg31Structs fills m_Cfg31. The Write methods and the
		/// later Convert methods read from m_Cfg31.
		/// </summary>
		SDKO2_CONFIG_31 m_Cfg31 = null;

		// Schema validation errors messages
		List<string> m_SchemaValidationMessages = new List<string>();
		// Shop ID
		int m_ShopID = 0;
		// TCP port of SDKo2 Facade
		UInt32 m_FacadeTcpPort = 0;

		// Element model ID counter
		int m_ElementModelCounter = 0;
		#endregion

		#region Ctor

		public ConverterCfg_30_31()
		{
			// This order is only the order that GetSupportedFiles returns. It does not set the
			// conversion order, which ConvertFiles decides by sorting.
			m_SupportedFiles.Add(CFG_FILE_NAME);
			m_SupportedFiles.Add(INSP_FILE_NAME);
			m_SupportedFiles.Add(FCALC_FILE_NAME);
			m_SupportedFiles.Add(SAU_FILE_NAME);
			m_SupportedFiles.Add(MODBUS_FILE_NAME);
			m_SupportedFiles.Add(FACADE_FILE_NAME);
			m_SupportedFiles.Add(VCS_FILE_NAME);
		}
		#endregion
		#region Private methods

		bool IsFileSupported(string shortFileName)
		{
			// Exists runs the delegate over every entry. Both sides are upper-cased, so a name
			// such as "SDKO2_CONFIG.XML" in any letter case matches CFG_FILE_NAME.
			return m_SupportedFiles.Exists(
				delegate(string item)
				{
					return item.ToUpper() == shortFileName.ToUpper();
				});
		}

		/// <summary>
		/// Marks the file as failed and keeps the exception for the report. Warnings already added
		/// to convertedFile stay in place, and the caller decides whether processing goes on.
		/// </summary>
		void HandleException(Exception exception, ConvertedFile convertedFile)
		{
			convertedFile.FileConversionResult = FileConversionResult.Failed;
			convertedFile.Exception = exception;
		}

		/// <summary>
		/// Reads an optional integer attribute. When the attribute is missing it returns 0 and sets
		/// fExists to false, so callers can tell a missing value from an explicit 0. A present but
		/// non-numeric value makes Convert.ToInt32 throw FormatException, and the file converters
		/// below do not catch that exception type.
		/// </summary>
		int TryGetAttrValueAsLong(XmlNode node, string attrName, out bool fExists)
		{
			int nResult = 0;
			fExists = false;

			XmlAttribute attr = node.Attributes[attrName];
			if (attr != null)
			{
				nResult = Convert.ToInt32(attr.Value);
				fExists = true;
			}

			return nResult;
		}

		/// <summary>
		/// Parses with an explicit '.' separator, so "0.5" reads as 0.5 whatever the thread culture
		/// is. A null attr makes attr.Value throw NullReferenceException, which the file converters
		/// catch and report as a failed file.
		/// </summary>
		float GetAttrValueAsFloat(XmlAttribute attr)
		{
			// Force US standard of decimal separator to get decimal formatting independent from culture
			NumberFormatInfo numberFormat = new NumberFormatInfo();
			numberFormat.NumberDecimalSeparator = ".";

			float f = Convert.ToSingle(attr.Value, numberFormat);
			return f;
		}

		/// <summary>
		/// Used for required float attributes. A missing attribute reaches the overload above as
		/// null, which fails the file.
		/// </summary>
		float GetAttrValueAsFloat(XmlNode node, string attrName)
		{
			XmlAttribute attr = node.Attributes[attrName];
			return GetAttrValueAsFloat(attr);
		}

		/// <summary>
		/// Optional float counterpart of TryGetAttrValueAsLong: it returns 0.0 with fExists false
		/// when the attribute is absent. Several callers pass a has_ field straight in as fExists,
		/// so the field records whether the attribute was present at the same time as the value is
		/// stored.
		/// </summary>
		float TryGetAttrValueAsFloat(XmlNode node, string attrName, out bool fExists)
		{
			float fResult = 0.0f;
			fExists = false;

			XmlAttribute attr = node.Attributes[attrName];
			if (attr != null)
			{
				fResult = GetAttrValueAsFloat(attr);
				fExists = true;
			}

			return fResult;
		}

		/// <summary>
		/// Collects only Error-severity messages and ignores validator warnings. A document that
		/// raises warnings only therefore still passes ValidateBySchema.
		/// </summary>
		void SchemaValidationEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Error)
			{
				m_SchemaValidationMessages.Add(e.Message);
			}
		}

		/// <summary>
		/// Schema validation
		/// </summary>
		/// <param name="xmldoc">Document</param>
		/// <param name="schemaResourceName">Schema resource name</param>
		/// <returns>true if validation succeeded, false if not</returns>
		bool ValidateBySchema(XmlDocument xmldoc, string schemaResourceName)
		{
			// Open schema
			ResourceManager rm = new ResourceManager("Zenledor.SCADA.ScadaCfgConverter.Properties.Resources", Assembly.GetExecutingAssembly());
			// The schema text is an embedded string resource looked up by name. For an unknown
			// name GetString returns null, and the StringReader constructor then throws
			// ArgumentNullException.
			string schemaText = rm.GetString(schemaResourceName);
			StringReader stmRdrSchema = new StringReader(schemaText);
			// Errors raised while reading the schema go to the same handler. The list is cleared
			// straight afterwards, so only messages from validating the document itself decide the
			// result.
			XmlSchema schema = XmlSchema.Read(
				stmRdrSchema,
				new ValidationEventHandler(this.SchemaValidationEventHandler));

			// Read schema messages
			m_SchemaValidationMessages.Clear();

			// Add the schema to the collection.
			xmldoc.Schemas.Add(schema);
			// Validation 
			xmldoc.Validate(new ValidationEventHandler(this.SchemaValidationEventHandler));
			// Remove the schema
			xmldoc.Schemas.Remove(schema);

			// When this returns false, callers report only the first collected message,
			// m_SchemaValidationMessages[0]. The schema was added to the document's schema set
			// just for this call and is removed again, so the same document could later be checked
			// against another schema.
			return (m_SchemaValidationMessages.Count == 0);
		}

		/// <summary>
		/// The node must exist and each of R, G and B must be present and parse as 0..255.
		/// byte.Parse throws OverflowException for a value such as 256 and FormatException for
		/// non-numeric text.
		/// </summary>
		void ReadRGB(XmlNode rgbNode, ref CfgCommonStructs.COLORREF rgb)
		{
			rgb.R = byte.Parse(rgbNode.Attributes["R"].Value);
			rgb.G = byte.Parse(rgbNode.Attributes["G"].Value);
			rgb.B = byte.Parse(rgbNode.Attributes["B"].Value);
		}

		/// <summary>
		/// Fills a simple id-to-text handbook from the
		/// handbooksNode/srcHandbookName/srcHandbookItemName elements. The target is cleared first,
		/// and a repeated id overwrites the earlier entry. The text is XML-encoded at read time
		/// because it is later inserted into output templates with String.Format, not written
		/// through an XML writer.
		/// </summary>
		void ReadHandBook(XmlNode handbooksNode, string srcHandbookName, string srcHandbookItemName, HANDBOOK handbook)
		{
			handbook.Clear();
			XmlNodeList itemsList = handbooksNode.SelectNodes(String.Format("{0}/{1}", srcHandbookName, srcHandbookItemName));
			foreach (XmlNode itemNode in itemsList)
			{
				int id = Convert.ToInt32(itemNode.Attributes["id"].Value);
				string desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				handbook[id] = desc;
			}

		}
		/// <summary>
		/// Same pattern as ReadHandBook, but it keeps both desc and abbr for each id. It writes
		/// straight into m_Cfg30, which ConvertFiles creates before ConvertSysCfgFile runs.
		/// </summary>
		void ReadRegionTypes(XmlNode handbooksNode)
		{
			m_Cfg30.handbooks.region_type_info.Clear();
			XmlNodeList itemsList = handbooksNode.SelectNodes("region_type_info/region_type");
			foreach (XmlNode itemNode in itemsList)
			{
				REGION_TYPE regionType = new REGION_TYPE();
				int id = Convert.ToInt32(itemNode.Attributes["id"].Value);
				regionType.desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				regionType.abbr = XmlEncode.Encode(itemNode.Attributes["abbr"].Value);
				m_Cfg30.handbooks.region_type_info[id] = regionType;
			}
		}

		/// <summary>
		/// Each state needs both an RGB_Background and an RGB_Font child. Item(0) of an empty list
		/// is null, and ReadRGB then throws NullReferenceException, which fails the whole system
		/// file. WarningLevel is required and must be an integer.
		/// </summary>
		void ReadAssetStates(XmlNode handbooksNode)
		{
			m_Cfg30.handbooks.asset_state_info.Clear();
			XmlNodeList itemsList = handbooksNode.SelectNodes("asset_state_info/state");
			foreach (XmlNode itemNode in itemsList)
			{
				ASSET_STATE assetState = new ASSET_STATE();
				int i = Convert.ToInt32(itemNode.Attributes["id"].Value);
				assetState.desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				assetState.short_desc = XmlEncode.Encode(itemNode.Attributes["short"].Value);
				assetState.WarningLevel = Convert.ToInt32(itemNode.Attributes["WarningLevel"].Value);
				ReadRGB(itemNode.SelectNodes("RGB_Background").Item(0), ref assetState.RGB_Background);
				ReadRGB(itemNode.SelectNodes("RGB_Font").Item(0), ref assetState.RGB_Font);

				m_Cfg30.handbooks.asset_state_info[i] = assetState;
			}
		}

		/// <summary>
		/// Same structure as ReadAssetStates, but each state id carries only a description and the
		/// two colours.
		/// </summary>
		void ReadSdkoStates(XmlNode handbooksNode)
		{
			m_Cfg30.handbooks.sdko_state_info.Clear();
			XmlNodeList itemsList = handbooksNode.SelectNodes("sdko_state_info/state");
			foreach (XmlNode itemNode in itemsList)
			{
				SDKO_STATE sdkoState = new SDKO_STATE();
				int i = Convert.ToInt32(itemNode.Attributes["id"].Value);
				sdkoState.desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				ReadRGB(itemNode.SelectNodes("RGB_Background").Item(0), ref sdkoState.RGB_Background);
				ReadRGB(itemNode.SelectNodes("RGB_Font").Item(0), ref sdkoState.RGB_Font);

				m_Cfg30.handbooks.sdko_state_info[i] = sdkoState;
			}
		}
		/// <summary>
		/// Reads parameter states keyed by id. WriteParameterStates later writes an id of -1 as 0.
		/// </summary>
		void ReadParameterStates(XmlNode handbooksNode)
		{
			m_Cfg30.handbooks.parameter_state_info.Clear();
			XmlNodeList itemsList = handbooksNode.SelectNodes("parameter_state_info/state");
			foreach (XmlNode itemNode in itemsList)
			{
				PARAMETER_STATE paramState = new PARAMETER_STATE();
				int i = Convert.ToInt32(itemNode.Attributes["id"].Value);
				paramState.desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				ReadRGB(itemNode.SelectNodes("RGB_Background").Item(0), ref paramState.RGB_Background);
				ReadRGB(itemNode.SelectNodes("RGB_Font").Item(0), ref paramState.RGB_Font);

				m_Cfg30.handbooks.parameter_state_info[i] = paramState;
			}
		}
		/// <summary>
		/// Reads the description, abbreviation and both colours for each region state id.
		/// WriteRegionStates likewise rewrites the id -1 to 0 on output.
		/// </summary>
		void ReadRegionStates(XmlNode handbooksNode)
		{
			m_Cfg30.handbooks.region_state_info.Clear();
			XmlNodeList itemsList = handbooksNode.SelectNodes("region_state_info/state");
			foreach (XmlNode itemNode in itemsList)
			{
				REGION_STATE regionState = new REGION_STATE();
				int i = Convert.ToInt32(itemNode.Attributes["id"].Value);
				regionState.desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				regionState.abbr = XmlEncode.Encode(itemNode.Attributes["abbr"].Value);
				ReadRGB(itemNode.SelectNodes("RGB_Background").Item(0), ref regionState.RGB_Background);
				ReadRGB(itemNode.SelectNodes("RGB_Font").Item(0), ref regionState.RGB_Font);

				m_Cfg30.handbooks.region_state_info[i] = regionState;
			}
		}

		/// <summary>
		/// Reads device types from the device_type children. The CLSID attribute must be a GUID
		/// string that the Guid constructor accepts; otherwise FormatException stops the whole
		/// conversion, because that exception type is not caught.
		/// </summary>
		void ReadDeviceTypes(XmlNode deviceTypesNode)
		{
			m_Cfg30.device_type_info.Clear();
			XmlNodeList itemsList = deviceTypesNode.SelectNodes("device_type");
			foreach (XmlNode itemNode in itemsList)
			{
				DEVICE_TYPE deviceType = new DEVICE_TYPE();
				int i = Convert.ToInt32(itemNode.Attributes["id"].Value);
				deviceType.desc = XmlEncode.Encode(itemNode.Attributes["desc"].Value);
				deviceType.CLSID = new Guid(itemNode.Attributes["CLSID"].Value);
				deviceType.SlaveDelay_ms = Convert.ToInt32(itemNode.Attributes["SlaveDelay_ms"].Value);
				deviceType.NSymb = Convert.ToInt32(itemNode.Attributes["NSymb"].Value);

				m_Cfg30.device_type_info[i] = deviceType;
			}
		}
		/// <summary>
		/// Fills m_Cfg30.views.shop_view from the single shop_view element. screen_area_in_pixels
		/// and the first_screen_views element are required. custom_view and machine_view_array are
		/// optional, and when machine_view_array is missing the rows are left untouched here.
		/// FillUpCfg31Structs tests the rows for null before copying them.
		/// </summary>
		void ReadShopView(XmlNode viewsNode)
		{
			CfgStructs30.SHOP_VIEW shopView = m_Cfg30.views.shop_view;

			XmlNode shopViewNode = viewsNode.SelectNodes("shop_view").Item(0);
			XmlNodeList machine_view_array_list = shopViewNode.SelectNodes("machine_view_array");
			XmlNode first_screen_views_node = shopViewNode.SelectNodes("first_screen_views").Item(0);
			XmlNodeList first_screen_view_list = first_screen_views_node.SelectNodes("first_screen_view");

			shopView.screen_area_in_pixels = XmlEncode.Encode(shopViewNode.Attributes["screen_area_in_pixels"].Value);
			if (shopViewNode.Attributes["custom_view"] != null)
			{
				shopView.custom_view = Convert.ToInt32(shopViewNode.Attributes["custom_view"].Value);
			}
		
			// A machine_view_array XML node can be absent in early converted cfg file
			if (machine_view_array_list.Count > 0)
			{
				XmlNode machine_view_array = machine_view_array_list.Item(0);
				XmlNodeList machine_view_row_list = machine_view_array.SelectNodes("machine_view_row");
				shopView.machine_view_rows = new CfgStructs30.MACHINE_VIEW_ROWS();
				for (int i = 0; i < machine_view_row_list.Count; i++)
				{
					XmlNode machine_view_row = machine_view_row_list.Item(i);
					XmlNodeList device_list = machine_view_row.SelectNodes("device");
					CfgStructs30.MACHINE_VIEW_ROW mv_row = new CfgStructs30.MACHINE_VIEW_ROW();
					// Rows are keyed by their number attribute, so a repeated number replaces the
					// earlier row. align and spacing are required on every row.
					int row = Convert.ToInt32(machine_view_row.Attributes["number"].Value);
					shopView.machine_view_rows[row] = mv_row;
					mv_row.align = XmlEncode.Encode(machine_view_row.Attributes["align"].Value);
					mv_row.spacing = Convert.ToInt32(machine_view_row.Attributes["spacing"].Value);
					// Read device list
					for (int j = 0; j < device_list.Count; j++)
					{
						XmlNode dev = device_list.Item(j);
						// Device ids keep their document order. FillUpCfg31Structs later copies
						// this list as the machine ids of the v.31 row.
						mv_row.devices.Add(Convert.ToInt32(dev.Attributes["id"].Value));
					}
				}
			}

			// Read first screen views
			for (int i = 0; i < first_screen_view_list.Count; i++)
			{
				XmlNode cur_fsv_node = first_screen_view_list.Item(i);
				CfgStructs30.FIRST_SCREEN_VIEW cfsv = new CfgStructs30.FIRST_SCREEN_VIEW();
				// Views are keyed by id, and device models refer to them through
				// first_screen_view_id. The tags inside are keyed by tag id and carry an order
				// value, which becomes the key in the v.31 view.
				int cur_fsv_id = Convert.ToInt32(cur_fsv_node.Attributes["id"].Value);
				shopView.first_screen_views[cur_fsv_id] = cfsv;
				cfsv.desc = XmlEncode.Encode(cur_fsv_node.Attributes["desc"].Value);
				cfsv.show_WorkHours = Convert.ToInt32(cur_fsv_node.Attributes["show_WorkHours"].Value);
				cfsv.show_nodes = Convert.ToInt32(cur_fsv_node.Attributes["show_nodes"].Value);

				// Read tags
				XmlNodeList tag_list = cur_fsv_node.SelectNodes("tag");
				for (int j = 0; j < tag_list.Count; j++)
				{
					XmlNode tag_node = tag_list.Item(j);
					CfgStructs30.FIRST_SCREEN_VIEW_TAG cfs_vtag = new CfgStructs30.FIRST_SCREEN_VIEW_TAG();
					int tag_id = Convert.ToInt32(tag_node.Attributes["id"].Value);
					cfsv.tags[tag_id] = cfs_vtag;
					cfs_vtag.name = XmlEncode.Encode(tag_node.Attributes["name"].Value);
					cfs_vtag.order = Convert.ToInt32(tag_node.Attributes["order"].Value);
				}
			}
		}

		/// <summary>
		/// Reads each vibro_parameters_view together with its numbered parameter descriptions.
		/// FillUpCfg31Structs puts these views under the same ids in the v.31 element models. The
		/// vibro_parameters_views element is required.
		/// </summary>
		void ReadVibroParameterViews(XmlNode viewsNode)
		{
			VIBRO_PARAMETERS_VIEWS vpvs = m_Cfg30.views.vibro_parameters_views;

			XmlNode vpvsNode = viewsNode.SelectNodes("vibro_parameters_views").Item(0);
			XmlNodeList vpvList = vpvsNode.SelectNodes("vibro_parameters_view");
			for (int i = 0; i < vpvList.Count; i++)
			{
				XmlNode curSvpNode = vpvList.Item(i);
				VIBRO_PARAMETERS_VIEW curVpv = new VIBRO_PARAMETERS_VIEW();
				int curVpvID = Convert.ToInt32(curSvpNode.Attributes["id"].Value);
				vpvs[curVpvID] = curVpv;
				curVpv.desc = XmlEncode.Encode(curSvpNode.Attributes["desc"].Value);
				// Read parameters list
				XmlNodeList paramViewList = curSvpNode.SelectNodes("parameter");
				for (int j = 0; j < paramViewList.Count; j++)
				{
					XmlNode paramNode = paramViewList.Item(j);
					int paramNumber = Convert.ToInt32(paramNode.Attributes["number"].Value);
					string paramDesc = XmlEncode.Encode(paramNode.Attributes["desc"].Value);
					curVpv.vibro_parameter_views[paramNumber] = paramDesc;
				}
			}
		}

		/// <summary>
		/// Reads the node models that device models refer to by node_id. A node may carry vibro
		/// inputs, shafts, SAU parameters and diagnoses. Each of these four parts is created only
		/// when its element is present. FillUpCfg31Structs later reads whichever parts a node map
		/// needs from here.
		/// </summary>
		void ReadNodeModelsInfo(XmlNode modelsNode)
		{
			NODE_MODELS_INFO nmi = m_Cfg30.models.node_models_info;

			XmlNode nodesNode = modelsNode.SelectNodes("node_models_info").Item(0);
			XmlNodeList nodeList = nodesNode.SelectNodes("node");
			for (int i = 0; i < nodeList.Count; i++)
			{
				XmlNode curNodeNode = nodeList.Item(i);
				XmlNode vibroinCfgInfoNode = curNodeNode.SelectNodes("vibroin_cfg_info").Item(0);
				XmlNode shaftInfoNode = curNodeNode.SelectNodes("shaft_info").Item(0);
				XmlNode sauParameterArrayInfoNode = curNodeNode.SelectNodes("sau_parameter_array_info").Item(0);
				XmlNode diagnosisInfoNode = curNodeNode.SelectNodes("diagnosis_info").Item(0);

				NODE curNode = new NODE();
				int curNodeID = Convert.ToInt32(curNodeNode.Attributes["id"].Value);
				nmi[curNodeID] = curNode;
				curNode.desc = XmlEncode.Encode(curNodeNode.Attributes["desc"].Value);

				// Read vibroin_cfg_info
				if (vibroinCfgInfoNode != null)
				{
					curNode.vibroin_cfg_info = new VIBROIN_CFG_INFO();
					bool vViewID_exists = false;
					// The node-level view_id is the fallback for vibro inputs that have no view_id
					// of their own.
					int vViewID = TryGetAttrValueAsLong(vibroinCfgInfoNode, "view_id", out vViewID_exists);
					curNode.vibroin_cfg_info.view_id = vViewID;

					// Read vibroin_cfg_info / vibroins
					XmlNodeList vibroinList = vibroinCfgInfoNode.SelectNodes("vibroin");
					for (int j = 0; j < vibroinList.Count; j++)
					{
						bool fExists = false;
						XmlNode vibroinNode = vibroinList.Item(j);
						VIBRO_IN vibroin = new VIBRO_IN();
						int vibroinID = Convert.ToInt32(vibroinNode.Attributes["id"].Value);
						curNode.vibroin_cfg_info.vibroins[vibroinID] = vibroin;
						vibroin.desc = XmlEncode.Encode(vibroinNode.Attributes["desc"].Value);
						vibroin.direction = Convert.ToInt32(vibroinNode.Attributes["direction"].Value);
						vibroin.suffix = XmlEncode.Encode(vibroinNode.Attributes["suffix"].Value);
						int viewID = TryGetAttrValueAsLong(vibroinNode, "view_id", out fExists);
						// Picks the input's own view_id, else the node-level one, else 0. With a
						// node view_id of 3, an input with view_id 5 gets 5 and an input without
						// one gets 3.
						vibroin.view_id = fExists == true ? viewID : vViewID_exists == true ? vViewID : 0;
					}
				}
				// Notice: shaft_info was absent in the node model devices of new versions
				// Notice: shaft_info could be missing in the old cfg-files
				if (shaftInfoNode != null)
				{
					// Read shaft_info
					curNode.shaft_info = new SHAFT_INFO();
					XmlNodeList shaftList = shaftInfoNode.SelectNodes("shaft");
					for (int j = 0; j < shaftList.Count; j++)
					{
						XmlNode shaftNode = shaftList.Item(j);
						SHAFT shaft = new SHAFT();
						int shaftID = Convert.ToInt32(shaftNode.Attributes["id"].Value);
						curNode.shaft_info[shaftID] = shaft;
						shaft.desc = XmlEncode.Encode(shaftNode.Attributes["desc"].Value);
						shaft.suffix = XmlEncode.Encode(shaftNode.Attributes["suffix"].Value);
					}
				}
				// Notice: sau_parameter_array_info was absent in node models
				// Notice: sau_parameter_array_info could be missing in the old cfg-files
				if (sauParameterArrayInfoNode != null)
				{
					// Read sau_parameter_array_info
					curNode.sau_parameter_array_info = new SAU_PARAMETER_ARRAY_INFO();
					XmlNodeList sauList = sauParameterArrayInfoNode.SelectNodes("sau");
					for (int j = 0; j < sauList.Count; j++)
					{
						XmlNode sauNode = sauList.Item(j);
						SAU curSAU = new SAU();
						int sauID = Convert.ToInt32(sauNode.Attributes["id"].Value);
						curNode.sau_parameter_array_info[sauID] = curSAU;
						curSAU.desc = XmlEncode.Encode(sauNode.Attributes["desc"].Value);
						curSAU.unit_type = Convert.ToInt32(sauNode.Attributes["unit_type"].Value);
						curSAU.suffix = XmlEncode.Encode(sauNode.Attributes["suffix"].Value);
						curSAU.MinValue = GetAttrValueAsFloat(sauNode, "MinValue");
						curSAU.MaxValue = GetAttrValueAsFloat(sauNode, "MaxValue");

						XmlNode abs_level_region_node = sauNode.SelectNodes("abs_level_region").Item(0);
						if (abs_level_region_node != null)
						{
							curSAU.abs_level_region_data = new REGION_DATA();
							bool fExists;
							// A missing time_delay, time_delay_dn or hysteresis reads as 0. The
							// fExists result for these three is overwritten each time and not
							// kept.
							curSAU.abs_level_region_data.time_delay =
								TryGetAttrValueAsLong(abs_level_region_node, "time_delay", out fExists);
							curSAU.abs_level_region_data.time_delay_dn =
								TryGetAttrValueAsLong(abs_level_region_node, "time_delay_dn", out fExists);
							curSAU.abs_level_region_data.hysteresis =
								TryGetAttrValueAsFloat(abs_level_region_node, "hysteresis", out fExists);
							curSAU.abs_level_region_data.high_error_level = 0;
							curSAU.abs_level_region_data.has_high_error_level = false;
							curSAU.abs_level_region_data.high_alarm_level =
								TryGetAttrValueAsFloat(abs_level_region_node, "high_alarm_level",
								out curSAU.abs_level_region_data.has_high_alarm_level);
							curSAU.abs_level_region_data.high_warning_level =
								TryGetAttrValueAsFloat(abs_level_region_node, "high_warning_level",
								out curSAU.abs_level_region_data.has_high_warning_level);
							curSAU.abs_level_region_data.low_warning_level =
								TryGetAttrValueAsFloat(abs_level_region_node, "low_warning_level",
								out curSAU.abs_level_region_data.has_low_warning_level);
							curSAU.abs_level_region_data.low_alarm_level =
								TryGetAttrValueAsFloat(abs_level_region_node, "low_alarm_level",
								out curSAU.abs_level_region_data.has_low_alarm_level);
							curSAU.abs_level_region_data.low_error_level = 0;
							curSAU.abs_level_region_data.has_low_error_level = false;
						}
					}
				}
				// Read diagnosis_info
				if (diagnosisInfoNode != null)
				{
					// Diagnosis ids are kept as a list in document order, duplicates included.
					curNode.diagnosis_info = new List<int>();
					XmlNodeList diagList = diagnosisInfoNode.SelectNodes("diagnosis");
					for (int j = 0; j < diagList.Count; j++)
					{
						XmlNode diagNode = diagList.Item(j);
						int diagnosisID = Convert.ToInt32(diagNode.Attributes["id"].Value);
						curNode.diagnosis_info.Add(diagnosisID);
					}
				}
			}
		}

		/// <summary>
		/// Reads each device configuration model: its type, view link and node map entries, plus
		/// the recommendation, family and optional readiness sections. node_model_map_info,
		/// sdko_recommendation_info, asset_recommendation_info, family_params_array_info and,
		/// inside each family, tags_info are required. A missing one yields a null node and a
		/// NullReferenceException that fails the system file.
		/// </summary>
		void ReadDeviceCfgModelInfo(XmlNode modelsNode)
		{
			DEVICE_CFG_MODEL_INFO dcmi = m_Cfg30.models.device_cfg_model_info;

			XmlNode devicesNode = modelsNode.SelectNodes("device_cfg_model_info").Item(0);
			XmlNodeList modelList = devicesNode.SelectNodes("model");
			for (int i = 0; i < modelList.Count; i++)
			{
				XmlNode curModelNode = modelList.Item(i);

				DEVICE_CFG_MODEL curModelInfo = new DEVICE_CFG_MODEL();
				int curModelID = Convert.ToInt32(curModelNode.Attributes["id"].Value);
				dcmi[curModelID] = curModelInfo;
				curModelInfo.type = Convert.ToInt32(curModelNode.Attributes["type"].Value);
				curModelInfo.desc = XmlEncode.Encode(curModelNode.Attributes["desc"].Value);
				curModelInfo.ModbusChannel = Convert.ToInt32(curModelNode.Attributes["ModbusChannel"].Value);
				curModelInfo.first_screen_view_id = Convert.ToInt32(curModelNode.Attributes["first_screen_view_id"].Value);

				// Reading node_model_map_info
				XmlNode nodeModelMapNode = curModelNode.SelectNodes("node_model_map_info").Item(0);
				// Node maps are kept as a list in document order, and FillUpCfg31Structs numbers
				// machine elements in that order. The vibro, tacho, SAU and diagnose maps inside
				// each node are all optional.
				XmlNodeList nodeList = nodeModelMapNode.SelectNodes("node");
				for (int j = 0; j < nodeList.Count; j++)
				{
					XmlNode curNodeNode = nodeList.Item(j);
					XmlNode vibroInMapNode = curNodeNode.SelectNodes("vibroin_map_info").Item(0);
					XmlNode tachoMapNode = curNodeNode.SelectNodes("tacho_map_info").Item(0);
					XmlNode sauMapNode = curNodeNode.SelectNodes("sau_map_info").Item(0);
					XmlNode diagnoseMapNode = curNodeNode.SelectNodes("diagnose_map_info").Item(0);

					NODE_MAP nodeMap = new NODE_MAP();
					curModelInfo.node_model_map_info.Add(nodeMap);
					nodeMap.node_id = Convert.ToInt32(curNodeNode.Attributes["id"].Value);
					nodeMap.device_num = Convert.ToInt32(curNodeNode.Attributes["device_num"].Value);
					nodeMap.sdko_num = Convert.ToInt32(curNodeNode.Attributes["sdko_num"].Value);

					// Read vibroin_map_info
					if (vibroInMapNode != null)
					{
						nodeMap.vibroin_map_info = new VIBROIN_MAP_INFO();
						XmlNodeList mapList = vibroInMapNode.SelectNodes("map");
						for (int k = 0; k < mapList.Count; k++)
						{
							XmlNode mapNode = mapList.Item(k);
							VIBROIN_MAP vibroMap = new VIBROIN_MAP();
							int point_number = Convert.ToInt32(mapNode.Attributes["point_number"].Value);
							// Vibro maps are keyed by point_number. That key must match an id in
							// the node's vibroin list, because FillUpCfg31Structs uses it to look
							// up the vibro input.
							nodeMap.vibroin_map_info[point_number] = vibroMap;
							vibroMap.device_chan = Convert.ToInt32(mapNode.Attributes["device_chan"].Value);
							vibroMap.lognum = Convert.ToInt32(mapNode.Attributes["lognum"].Value);
						}
					}

					// Read tacho_map_info
					if (tachoMapNode != null)
					{
						nodeMap.tacho_map_info = new TACHO_MAP_INFO();
						XmlNodeList mapList = tachoMapNode.SelectNodes("map");
						for (int k = 0; k < mapList.Count; k++)
						{
							XmlNode mapNode = mapList.Item(k);
							TACHO_MAP tachoMap = new TACHO_MAP();
							int paramID = Convert.ToInt32(mapNode.Attributes["paramid"].Value);
							// Tacho maps are keyed by paramid, which FillUpCfg31Structs uses as a
							// shaft id of the same node model.
							nodeMap.tacho_map_info[paramID] = tachoMap;
							tachoMap.device_tacho = Convert.ToInt32(mapNode.Attributes["device_tacho"].Value);
							tachoMap.lognum = Convert.ToInt32(mapNode.Attributes["lognum"].Value);
						}
					}

					// Read sau_map_info
					if (sauMapNode != null)
					{
						nodeMap.sau_map_info = new SAU_MAP_INFO();
						XmlNodeList mapList = sauMapNode.SelectNodes("map");
						for (int k = 0; k < mapList.Count; k++)
						{
							XmlNode mapNode = mapList.Item(k);
							SAU_MAP sauMap = new SAU_MAP();
							int paramID = Convert.ToInt32(mapNode.Attributes["paramid"].Value);
							// SAU maps are keyed by paramid, which FillUpCfg31Structs later uses
							// as a SAU id in the node's sau_parameter_array_info.
							nodeMap.sau_map_info[paramID] = sauMap;
							sauMap.device_num = Convert.ToInt32(mapNode.Attributes["device_num"].Value);
							sauMap.lognum = Convert.ToInt32(mapNode.Attributes["lognum"].Value);
						}
					}

					// Read diagnose_map_info
					if (diagnoseMapNode != null)
					{
						nodeMap.diagnose_map_info = new DIAGNOSE_MAP_INFO();
						XmlNodeList mapList = diagnoseMapNode.SelectNodes("diagnose_map");
						for (int k = 0; k < mapList.Count; k++)
						{
							XmlNode mapNode = mapList.Item(k);
							int num = Convert.ToInt32(mapNode.Attributes["num"].Value);
							int diagnosisID = Convert.ToInt32(mapNode.Attributes["id"].Value);
							// Maps a diagnose slot number to a diagnosis id. A repeated num keeps
							// the last id.
							nodeMap.diagnose_map_info[num] = diagnosisID;
						}
					}
				}

				// Read sdko_recommendation_info
				XmlNode sdkoRecommendationNode = curModelNode.SelectNodes("sdko_recommendation_info").Item(0);
				XmlNodeList recSdkoList = sdkoRecommendationNode.SelectNodes("recommendation");
				for (int j = 0; j < recSdkoList.Count; j++)
				{
					XmlNode recSdkoNode = recSdkoList.Item(j);
					int recNum = Convert.ToInt32(recSdkoNode.Attributes["num"].Value);
					int recommendationID = Convert.ToInt32(recSdkoNode.Attributes["id"].Value);
					// Maps each recommendation slot number to a handbook id. A repeated num keeps
					// the last id.
					curModelInfo.SDKO_recommendation_info[recNum] = recommendationID;
				}

				// Read asset_recommendation_info
				XmlNode assetRecommendationNode = curModelNode.SelectNodes("asset_recommendation_info").Item(0);
				XmlNodeList recAssetList = assetRecommendationNode.SelectNodes("recommendation");
				for (int j = 0; j < recAssetList.Count; j++)
				{
					XmlNode recAssetNode = recAssetList.Item(j);
					int recNum = Convert.ToInt32(recAssetNode.Attributes["num"].Value);
					int recommendationID = Convert.ToInt32(recAssetNode.Attributes["id"].Value);
					// FillUpCfg31Structs turns these asset slots into tag ids 300 + num - 1, but
					// only for ids that exist in the asset recommendation handbook.
					curModelInfo.asset_recommendation_info[recNum] = recommendationID;
				}

				// Read family_params_array_info
				XmlNode familyParamsArrayInfoNode = curModelNode.SelectNodes("family_params_array_info").Item(0);
				XmlNodeList famList = familyParamsArrayInfoNode.SelectNodes("family");
				for (int j = 0; j < famList.Count; j++)
				{
					XmlNode famNode = famList.Item(j);

					CfgStructs30.FAMILY family = new CfgStructs30.FAMILY();
					family.id = Convert.ToInt32(famNode.Attributes["id"].Value);
					family.desc = XmlEncode.Encode(famNode.Attributes["desc"].Value);
					family.node_id = Convert.ToInt32(famNode.Attributes["node_id"].Value);

					// Read tags_info
					XmlNode tagsInfoNode = famNode.SelectNodes("tags_info").Item(0);
					XmlNodeList tagsList = tagsInfoNode.SelectNodes("tag");
					for (int k = 0; k < tagsList.Count; k++)
					{
						XmlNode tagNode = tagsList.Item(k);

						int tag = Convert.ToInt32(tagNode.Attributes["id"].Value);
						// Family tags are short numeric tag ids. FillUpCfg31Structs resolves them
						// through the model's tag collection and drops any it cannot find, with a
						// warning.
						family.tags.Add(tag);
					}

					// Read family_params_array_info
					curModelInfo.family_params_array_info.Add(family);
				}
             
				// Read readiness
				XmlNode readinessNode = curModelNode.SelectNodes("readiness").Item(0);
				// readiness is optional, but when it is present its diagnose_map_info child is
				// required.
				if (readinessNode != null)
				{
					curModelInfo.readiness = new READINESS();
					curModelInfo.readiness.device_element_num =
						Convert.ToInt32(readinessNode.Attributes["device_element_num"].Value);

					// Read diagnose_map_info
					XmlNode diagnoseMapInfoNode = readinessNode.SelectNodes("diagnose_map_info").Item(0);
					XmlNodeList mapList = diagnoseMapInfoNode.SelectNodes("diagnose_map");
					for (int j = 0; j < mapList.Count; j++)
					{
						XmlNode mapNode = mapList.Item(j);
						int num = Convert.ToInt32(mapNode.Attributes["num"].Value);
						int diagnosisID = Convert.ToInt32(mapNode.Attributes["id"].Value);
						curModelInfo.readiness.diagnose_map_info[num] = diagnosisID;
					}
				}
			}
		}

		/// <summary>
		/// Copies the integer range of the default SAU settings. At the end of FillUpCfg31Structs
		/// this object goes into the v.31 data transfer settings, and WriteModels writes it out
		/// from there.
		/// </summary>
		void ReadDefaultSauSettings(XmlNode modelsNode)
		{
			DEFAULT_SAU_SETTINGS defaultInfo = m_Cfg30.models.default_sau_settings;

			XmlNode settingsNode = modelsNode.SelectNodes("default_sau_settings").Item(0);

			defaultInfo.MinInteger = Convert.ToInt32(settingsNode.Attributes["MinInteger"].Value);
			defaultInfo.MaxInteger = Convert.ToInt32(settingsNode.Attributes["MaxInteger"].Value);
		}

		/// <summary>
		/// Reads the four Profibus master numbers. FillUpCfg31Structs copies them field by field
		/// into m_Cfg31.
		/// </summary>
		void ReadProfibusMaster(XmlNode topologyNode)
		{
			PROFIBUSMASTER profibusMaster = m_Cfg30.topology.ProfibusMaster;

			XmlNode profibusNode = topologyNode.SelectNodes("ProfibusMaster").Item(0);
			profibusMaster.Baudrate = Convert.ToInt32(profibusNode.Attributes["Baudrate"].Value);
			profibusMaster.Address = Convert.ToInt32(profibusNode.Attributes["Address"].Value);
			profibusMaster.HSA = Convert.ToInt32(profibusNode.Attributes["HSA"].Value);
			profibusMaster.TraceFDL = Convert.ToInt32(profibusNode.Attributes["TraceFDL"].Value);
		}

		/// <summary>
		/// Reads ports keyed by number and, under each port, devices keyed by id. The device id
		/// becomes the machine id in v.31, so the same id under two ports produces one machine
		/// whose data come from the port visited last.
		/// </summary>
		void ReadComPortArrayInfo(XmlNode topologyNode)
		{
			CfgStructs30.COM_PORT_ARRAY_INFO com_port_array_info = m_Cfg30.topology.com_port_array_info;

			XmlNode comPortsNode = topologyNode.SelectNodes("com_port_array_info").Item(0);
			XmlNodeList comPortList = comPortsNode.SelectNodes("port");
			for (int i = 0; i < comPortList.Count; i++)
			{
				XmlNode curPortNode = comPortList.Item(i);
				XmlNode deviceInfo = curPortNode.SelectNodes("device_info").Item(0);
				XmlNodeList deviceList = deviceInfo.SelectNodes("device");

				CfgStructs30.PORT curPort = new CfgStructs30.PORT();
				int curPortNumber = Convert.ToInt32(curPortNode.Attributes["number"].Value);
				com_port_array_info[curPortNumber] = curPort;

				for (int j = 0; j < deviceList.Count; j++)
				{
					XmlNode curDevNode = deviceList.Item(j);
					CfgStructs30.DEVICE curDevice = new CfgStructs30.DEVICE();
					int devID = Convert.ToInt32(curDevNode.Attributes["id"].Value);
					curPort.device_info[devID] = curDevice;
					curDevice.model_id = Convert.ToInt32(curDevNode.Attributes["model_id"].Value);
					curDevice.address_pb = Convert.ToInt32(curDevNode.Attributes["address_pb"].Value);
					curDevice.name = XmlEncode.Encode(curDevNode.Attributes["name"].Value);
				}
			}
		}

		/// <summary>
		/// Also sets m_ShopID. Later converters write it into every machine reference, and
		/// ConvertVCSFile uses it to find the shop description.
		/// </summary>
		void ReadSystemInfo(XmlNode topologyNode)
		{
			CfgStructs30.SYSTEM_INFO si = m_Cfg30.topology.system_info;

			XmlNode systemInfoNode = topologyNode.SelectNodes("system_info").Item(0);

			si.company_name = XmlEncode.Encode(systemInfoNode.Attributes["company_name"].Value);
			si.company_id = Convert.ToInt32(systemInfoNode.Attributes["company_id"].Value);
			si.plant_name = XmlEncode.Encode(systemInfoNode.Attributes["plant_name"].Value);
			si.plant_id = Convert.ToInt32(systemInfoNode.Attributes["plant_id"].Value);
			si.shop_name = XmlEncode.Encode(systemInfoNode.Attributes["shop_name"].Value);
			si.shop_id = Convert.ToInt32(systemInfoNode.Attributes["shop_id"].Value);

			m_ShopID = si.shop_id;
		}

		/// <summary>
		/// Reads one of the three workhours groups: its name, its used flag and the workhours per
		/// machine, keyed by machine_id. Once repairs_workhours exists, each named group element in
		/// it is required.
		/// </summary>
		void ReadRepairsWorkhours(XmlNode repairsNode, string repairNodeName, REPAIR_WORKHOURS repair_workhours)
		{
			XmlNode repairNode = repairsNode.SelectNodes(repairNodeName).Item(0);
			XmlNodeList repair_list = repairNode.SelectNodes("repair");

			repair_workhours.name = XmlEncode.Encode(repairNode.Attributes["name"].Value);
			repair_workhours.used = Convert.ToInt32(repairNode.Attributes["used"].Value);
			foreach (XmlNode repair in repair_list)
			{
				int machineID = Convert.ToInt32(repair.Attributes["machine_id"].Value);
				int workhours = Convert.ToInt32(repair.Attributes["workhours"].Value);
				repair_workhours.repairs[machineID] = workhours;
			}
		}

		/// <summary>
		/// Chooses the element number for a readiness element. It takes the lowest number from 51
		/// to 64 that the machine model's elements do not use, and otherwise the highest free
		/// number counting down from 50. With elements 1..3 and 51 in use it returns 52; if 51..64
		/// and 50 are all taken it returns 49. When all 64 numbers are used it throws a plain
		/// Exception, which ConvertSysCfgFile does not catch.
		/// </summary>
		int MakeReadinessElementNumber(ELEMENTS elements)
		{
			int num = -1;
			// Trying to select first free element-number in range [51..64]
			for (int i = 51; i <= 64; ++i)
			{
				if (!elements.ContainsKey(i))
				{
					num = i;
					break;
				}
			}

			// If not found yet, trying to select last free element-number in range [1..50]
			if (num == -1)
			{
				for (int i = 50; i >= 1; --i)
				{
					if (!elements.ContainsKey(i))
					{
						num = i;
						break;
					}
				}
			}

			if (num == -1)
			{
				throw new Exception("Free readiness element number not found.");
			}

			return num;
		}

		/// <summary>
		/// Builds the v.31 tree in m_Cfg31 from m_Cfg30 and must run after all the Read methods.
		/// Every v.30 device becomes a machine with one virtual device, and each device model in
		/// use becomes a machine model with its own tag collection in m_Tags. Node models with
		/// vibro inputs become element models shared through m_NodeModel2ElementModel. First-screen
		/// and family tags that cannot be resolved add warnings to convertedFile instead of failing
		/// the file.
		/// </summary>
		void FillUpCfg31Structs(ConvertedFile convertedFile)
		{
			// Fill system information
			// Fill topology
			m_Cfg31.topology.SystemCycle_ms = m_Cfg30.topology.SystemCycle_ms;
			m_Cfg31.topology.TimeSync_min = m_Cfg30.topology.TimeSync_min;
			m_Cfg31.topology.ProfibusMaster.Baudrate =
				m_Cfg30.topology.ProfibusMaster.Baudrate;
			m_Cfg31.topology.ProfibusMaster.Address =
				m_Cfg30.topology.ProfibusMaster.Address;
			m_Cfg31.topology.ProfibusMaster.HSA = m_Cfg30.topology.ProfibusMaster.HSA;
			m_Cfg31.topology.ProfibusMaster.TraceFDL =
				m_Cfg30.topology.ProfibusMaster.TraceFDL;

			m_Cfg31.topology.system_info.company_id =
				m_Cfg30.topology.system_info.company_id;
			m_Cfg31.topology.system_info.company_name =
				m_Cfg30.topology.system_info.company_name;
			m_Cfg31.topology.system_info.plant_id =
				m_Cfg30.topology.system_info.plant_id;
			m_Cfg31.topology.system_info.plant_name =
				m_Cfg30.topology.system_info.plant_name;

			// Fill shop information
			SHOP shop = new SHOP();
			// Only one shop is created, keyed by the v.30 shop id, and every machine below is
			// added to it.
			int shopId = m_Cfg30.topology.system_info.shop_id;
			shop.desc = m_Cfg30.topology.system_info.shop_name;
			m_Cfg31.topology.shops[shopId] = shop;

			// Fill com_port_array_info, fill machines in v.31
			foreach (KeyValuePair<int, CfgStructs30.PORT> idevs_per_port in
				m_Cfg30.topology.com_port_array_info)
			{
				int portNum = idevs_per_port.Key;
				CfgStructs30.PORT port30 = idevs_per_port.Value;
				CfgStructs31.PORT port31 = new CfgStructs31.PORT();
				m_Cfg31.topology.com_port_array_info[portNum] = port31;
				foreach (KeyValuePair<int, CfgStructs30.DEVICE> pinf in port30.device_info)
				{
					// Device ids become machine ids, and m_Machine2Models records each machine's
					// model. The later loop builds machine models from this map, so only models
					// that at least one device uses are converted.
					int machineID = pinf.Key;
					CfgStructs30.DEVICE dev30 = pinf.Value;
					CfgStructs31.DEVICE dev31 = new CfgStructs31.DEVICE();
					dev31.address_pb = dev30.address_pb;
					port31.devices[machineID] = dev31;

					MACHINE machine = new MACHINE();
					machine.desc = dev30.name;
					machine.model_id = dev30.model_id;
					machine.device_maps[1] = machineID; // 1 is a first (single) virtual device for the machine
					// Fill machines
					shop.machines[machineID] = machine;
					// Fill machines to models
					m_Machine2Models[machineID] = machine.model_id;
				}
			}

			// Fill shop_view
			shop.shop_view.screen_area_in_pixels = m_Cfg30.views.shop_view.screen_area_in_pixels;
			// The shop view is always marked as used, and the custom view flag is copied from
			// v.30.
			shop.shop_view.is_shop_view_used = 1;
			shop.shop_view.is_shop_custom_view_used = m_Cfg30.views.shop_view.custom_view;
			// Make is_machine_scheme_view_used always false on earlier versions
			shop.shop_view.is_machine_scheme_view_used = 0;
			if (m_Cfg30.views.shop_view.machine_view_rows != null)
			{
				shop.shop_view.machine_view_rows = new CfgStructs31.MACHINE_VIEW_ROWS();
				foreach (KeyValuePair<int, CfgStructs30.MACHINE_VIEW_ROW> idevs_per_mv_row in
					m_Cfg30.views.shop_view.machine_view_rows)
				{
					int mvRowNum = idevs_per_mv_row.Key;
					CfgStructs30.MACHINE_VIEW_ROW mv_row_30 = idevs_per_mv_row.Value;
					CfgStructs31.MACHINE_VIEW_ROW mv_row_31 = new CfgStructs31.MACHINE_VIEW_ROW();
					mv_row_31.align = mv_row_30.align;
					mv_row_31.spacing = mv_row_30.spacing;
					shop.shop_view.machine_view_rows[mvRowNum] = mv_row_31;
					foreach (int machine_id in mv_row_30.devices)
					{
						mv_row_31.machines.Add(machine_id);
					}
				}
			}
			
			// Fill repairs workhours for v.30
			shop.repairs_workhours = m_Cfg30.repairs_workhours;

			// Fill element_models and vibro_parameter_views
			ELEMENT_MODELS emv31 = m_Cfg31.models.element_models;

			// Fill vibro_parameter_views
			foreach (KeyValuePair<int, VIBRO_PARAMETERS_VIEW> iVPV in m_Cfg30.views.vibro_parameters_views)
			{
				// The vibro parameter views keep their v.30 ids in the v.31 element models.
				int vpvID = iVPV.Key;
				VIBRO_PARAMETERS_VIEW vpv = iVPV.Value;
				// Fill vibro_parameters_views
				emv31.vibro_parameter_views[vpvID] = vpv;
			}

			// Fill machine_models
			MACHINE_MODELS mmv31 = m_Cfg31.models.machine_models;

			// Fill machine_models from models.device_cfg_model_info
			foreach (KeyValuePair<int, int> iMachine in m_Machine2Models)
			{

				// A machine model is created for the first machine that uses it. Later machines
				// with the same model find it in mmv31 and skip this whole block, so tags,
				// elements and maps are built once per model.
				int machineID = iMachine.Key;
				int machineModelID = iMachine.Value;
				MACHINE_MODEL machineModel = null;
				if (!mmv31.TryGetValue(machineModelID, out machineModel))
				{
					// The model id must exist in device_cfg_model_info. A machine that refers to
					// an unknown model throws KeyNotFoundException, which ConvertSysCfgFile does
					// not catch.
					DEVICE_CFG_MODEL device30 = m_Cfg30.models.device_cfg_model_info[machineModelID];
					machineModel = new MACHINE_MODEL();
					machineModel.desc = device30.desc;
					mmv31[machineModelID] = machineModel;
					// Every machine model currently has only one virtual device model
					DEVICE_MODEL deviceModel31 = new DEVICE_MODEL();
					deviceModel31.type = device30.type;
					// The single device model always gets key 1, which matches the device_maps[1]
					// entry set on each machine above.
					machineModel.device_models[1] = deviceModel31;

					// Tags collection
					SortedDictionary<UInt16, Int64> tagsCollection = null;
					// m_Tags maps a machine model id to its sorted collection of short tag id to
					// 64-bit tag. The SAU, Modbus, formula and inspection converters look tags up
					// here, so every tag added below can be resolved in those files.
					if (!m_Tags.TryGetValue(machineModelID, out tagsCollection))
					{
						tagsCollection = new SortedDictionary<ushort, long>();
						m_Tags[machineModelID] = tagsCollection;   
					}
					// Fixed machine-level tags: ids 1 and 200..204 are always present for every
					// model.
					tagsCollection[1] = TagConverter.StrTag2IntTag("CT");
					tagsCollection[200] = TagConverter.StrTag2IntTag("MH");
					tagsCollection[201] = TagConverter.StrTag2IntTag("MS");
					tagsCollection[202] = TagConverter.StrTag2IntTag("MR");
					tagsCollection[203] = TagConverter.StrTag2IntTag("MA");
					tagsCollection[204] = TagConverter.StrTag2IntTag("MW");
					// Add E1S..E16S
					for (UInt16 tagIDOffset = 0; tagIDOffset < 16; ++tagIDOffset)
					{
						// Element state tags: offset 0 gives id 1000 named E1S, and offset 15
						// gives id 16000 named E16S.
						UInt16 tagID = Convert.ToUInt16(1000 + tagIDOffset * 1000);
						tagsCollection[tagID] = TagConverter.StrTag2IntTag(String.Format("E{0}S", tagIDOffset + 1));
					}

					// Asset recommendations MC1..MC16
					foreach (KeyValuePair<int, int> iRec in device30.asset_recommendation_info)
					{
						int recNum = iRec.Key;
						int recID = iRec.Value;
						// Only recommendations whose id exists in the asset recommendation
						// handbook get a tag. Slot 1 maps to id 300 and slot 16 to 315, and the
						// tag name uses the recommendation id, so slot 2 holding id 7 gives MC7 at
						// 301.
						if (m_Cfg30.handbooks.asset_recommendation_info.ContainsKey(recID))
						{
							UInt16 tagID = Convert.ToUInt16(300 + recNum - 1);
							tagsCollection[tagID] = TagConverter.StrTag2IntTag(String.Format("MC{0}", recID));
						}
					}
					// Add D1T10..D1T24
					// No correspondent section in v.30
					for (UInt16 tagID = 10; tagID <= 24; ++tagID)
					{
						// Ids 10..24 are added unconditionally, each named after its own id; for
						// example, id 12 gives D1T12.
						tagsCollection[tagID] = TagConverter.StrTag2IntTag(String.Format("D1T{0}", tagID));
					}

					// Fill elements
					int elementNum = 0;
					// elementNum counts machine elements from 1 in node map order, but only node
					// maps with vibro inputs create an element. The tacho and SAU maps of any node
					// still add points and tags.
					foreach (NODE_MAP nm in device30.node_model_map_info)
					{
						// Start converting for the current node, if any vibroin exists
						if (nm.vibroin_map_info != null)
						{
							// Get current node info
							NODE curNode30 = m_Cfg30.models.node_models_info[nm.node_id];
							// Element models: may exist or not
							ElementModelInfo elementModelInfo;
							bool cur_element_model_exists = false;
							// Element models are shared across machine models by node id. The
							// first node map seen for a node creates the element model, and later
							// maps of the same node reuse its ID, points and channel mapping.
							cur_element_model_exists =
								m_NodeModel2ElementModel.TryGetValue(nm.node_id, out elementModelInfo);

							// If element model info doesn't exist yet, create it and fill it
							if (!cur_element_model_exists)
							{
								// IDs are handed out 1, 2, 3 and so on, in the order nodes are
								// first met. ConvertFiles resets the counter at the start of each
								// call.
								elementModelInfo.ID = m_ElementModelCounter = m_ElementModelCounter + 1;
								elementModelInfo.Description = curNode30.desc;
								elementModelInfo.View_ID = curNode30.vibroin_cfg_info.view_id;
								elementModelInfo.Channel2Points = new Dictionary<int, int>();
								elementModelInfo.Points = new SortedDictionary<int, POINT_MODEL>();
								// Points and Channel2Points are assigned before the entry is
								// stored, and the loop below fills those same collections, so the
								// stored entry sees the additions.
								m_NodeModel2ElementModel[nm.node_id] = elementModelInfo;

								// Make point list
								int loc_lognum = 0;
								// point2Channel maps a v.30 lognum to a local point number. Vibro
								// inputs that share a lognum become one point with several
								// channels. For example, inputs 1 and 2 on lognum 7 and input 3 on
								// lognum 8 give point 1 with the directions of both inputs and
								// point 2 with one direction.
								Dictionary<int, int> point2Channel = new Dictionary<int,int>();
								foreach (KeyValuePair<int, VIBROIN_MAP> ivibroin_map_info in
									nm.vibroin_map_info)
								{
									int vibro_num = ivibroin_map_info.Key;
									VIBROIN_MAP vibroin_map30 = ivibroin_map_info.Value;
									// The vibro input is looked up by the map's key, so every
									// mapped point_number must exist in the node's vibroin list.
									VIBRO_IN vibro_in30 = curNode30.vibroin_cfg_info.vibroins[vibro_num];
									bool tmpNumberExists = false;
									int tmpNumber = 0;
									POINT_MODEL pnt = null;
									tmpNumberExists = point2Channel.TryGetValue(vibroin_map30.lognum, out tmpNumber);
									if (tmpNumberExists)
									{
										pnt = elementModelInfo.Points[tmpNumber];
									}
									else
									{
										tmpNumber = loc_lognum = loc_lognum + 1;
										point2Channel[vibroin_map30.lognum] = tmpNumber;
										pnt = new POINT_MODEL();
										// The point takes both its description and its suffix from
										// the vibro input's suffix. Its view_id comes from the
										// input and may differ from the element's view_id.
										pnt.desc = vibro_in30.suffix;
										pnt.suffix = vibro_in30.suffix;
										pnt.view_id = vibro_in30.view_id;
										pnt.channels = new List<int>();
										elementModelInfo.Points[tmpNumber] = pnt;
									}
									// Channel2Points records which local point each vibro input
									// belongs to. The channel-map loop below reads it back with
									// the same key.
									elementModelInfo.Channel2Points[vibro_num] = tmpNumber;
									pnt.channels.Add(vibro_in30.direction);
								}
							}

							// Find or create correspondent element_model
							ELEMENT_MODEL curElementModel31 = null;
							if (cur_element_model_exists)
							{
								// An existing element model was stored under this same ID when it
								// was first created, so this lookup finds it.
								curElementModel31 = emv31.elements[elementModelInfo.ID];
							}
							else
							{
								curElementModel31 = new ELEMENT_MODEL();
								emv31.elements[elementModelInfo.ID] = curElementModel31;
								curElementModel31.desc = elementModelInfo.Description;

								// Fill up point_models
								curElementModel31.point_models.view_id = elementModelInfo.View_ID;
								foreach (KeyValuePair<int, POINT_MODEL> ipm in elementModelInfo.Points)
								{
									// Point models are copied in ascending local point number,
									// because Points is a SortedDictionary.
									curElementModel31.point_models.point_model_array[ipm.Key] = ipm.Value;
								}
							}

							// Make the machine element
							ELEMENT element31 = new ELEMENT();
							element31.desc = curElementModel31.desc;
							element31.model_id = elementModelInfo.ID;
							element31.sdko_num = nm.sdko_num;
							// The pre-increment makes the first element number 1. The readiness
							// element number is chosen later from the numbers still free.
							machineModel.elements[++elementNum] = element31;

							// Element maps
							if (deviceModel31.element_maps == null)
							{
								deviceModel31.element_maps = new ELEMENT_MAPS();
							}
							// A device_num of 0 produces no element map, although the element
							// itself is still created above.
							if (nm.device_num != 0)
							{
								ELEMENT_MAP elementMap = new ELEMENT_MAP();
								elementMap.element_num = elementNum;
								if (nm.diagnose_map_info != null)
								{
									foreach (KeyValuePair<int, int> idm in nm.diagnose_map_info)
									{
										elementMap.diagnosis_maps[idm.Key] = idm.Value;
									}
								}
								// The element map is keyed by device_num, so of two node maps with
								// the same device_num only the later one remains.
								deviceModel31.element_maps[nm.device_num] = elementMap;
							}

							// Vibro channel maps and vibro parameter tags
							if (deviceModel31.vibro_channel_maps == null)
							{
								deviceModel31.vibro_channel_maps = new VIBRO_CHANNEL_MAPS();
							}
							foreach (KeyValuePair<int, VIBROIN_MAP> ivm in nm.vibroin_map_info)
							{
								int vibroNum = ivm.Key;
								VIBROIN_MAP vibroinMap = ivm.Value;
								// pointNum is the element model's local point, and
								// element31.points maps it to the v.30 lognum. Only the first
								// vibro input of a point sets that entry.
								int pointNum = elementModelInfo.Channel2Points[vibroNum];
								int lognum = vibroinMap.lognum;
								int direction = curNode30.vibroin_cfg_info.vibroins[vibroNum].direction;
								if (!element31.points.ContainsKey(pointNum))
								{
									element31.points[pointNum] = lognum;
								}
								// Each vibro channel gets 31 parameter tags at 20000 +
								// (device_chan - 1) * 1000 + paramNum, so channel 1 uses
								// 20001..20031 and channel 3 uses 22001..22031. Convert.ToUInt16
								// throws OverflowException once the sum exceeds 65535, which
								// happens from device_chan 47 upward.
								for (UInt32 paramNum = 1; paramNum <= 31; ++paramNum)
								{
									UInt16 tagID = Convert.ToUInt16(20000L + (vibroinMap.device_chan - 1) * 1000L + paramNum);
									Int64 tagValue = TagConverter.MakeVibroParameterIntTag(Convert.ToUInt16(lognum),
										default(ParameterTagIDs), Convert.ToByte(direction), Convert.ToByte(paramNum));
									tagsCollection[tagID] = tagValue;
								}
								VIBRO_CHANNEL_MAP vibroChannelMap = new VIBRO_CHANNEL_MAP();
								vibroChannelMap.point_num = lognum;
								vibroChannelMap.direction = direction;
								// The channel map is keyed by device_chan, so a later map on the
								// same channel replaces the earlier one, and its tags above are
								// overwritten in the same way.
								deviceModel31.vibro_channel_maps[vibroinMap.device_chan] = vibroChannelMap;
							}
						}

						// Tacho points
						if (nm.tacho_map_info != null)
						{
							// Tacho maps are handled for any node map that has them, whether or
							// not it has vibro inputs. Each map's key must be a shaft id of the
							// node.
							NODE tachoNode30 = m_Cfg30.models.node_models_info[nm.node_id];
							if (deviceModel31.tacho_channel_maps == null)
							{
								deviceModel31.tacho_channel_maps = new TACHO_CHANNEL_MAPS();
							}
							foreach (KeyValuePair<int, TACHO_MAP> itm in nm.tacho_map_info)
							{
								int shaftID = itm.Key;
								TACHO_MAP tachoMap = itm.Value;
								SHAFT shaft = tachoNode30.shaft_info[shaftID];
								int lognum = tachoMap.lognum;
								TACHO_POINT tachoPoint = new TACHO_POINT();
								tachoPoint.desc = shaft.desc;
								tachoPoint.suffix = shaft.suffix;
								// Tacho points are keyed by lognum on the machine model. Their tag
								// id is 205 + device_tacho - 1, so device_tacho 1 gives tag 205
								// and device_tacho 3 gives 207.
								machineModel.tacho_points[lognum] = tachoPoint;
								UInt16 tagID = Convert.ToUInt16(205L + tachoMap.device_tacho - 1L);
								tagsCollection[tagID] = TagConverter.MakeTachoParameterIntTag(Convert.ToUInt16(lognum),
									default(ParameterTagIDs));
								deviceModel31.tacho_channel_maps[tachoMap.device_tacho] = lognum;
							}
						}

						// Regime points
						if (nm.sau_map_info != null)
						{
							// Regime points follow the same pattern as tacho points, with tag ids
							// 400 + device_num - 1, so device_num 1 gives 400. Each regime point
							// also takes the SAU's abs_level_region_data, which WriteModels writes
							// only when it is non-null.
							NODE sauNode30 = m_Cfg30.models.node_models_info[nm.node_id];
							if (deviceModel31.sau_channel_maps == null)
							{
								deviceModel31.sau_channel_maps = new SAU_CHANNEL_MAPS();
							}
							foreach (KeyValuePair<int, SAU_MAP> ism in nm.sau_map_info)
							{
								int sauID = ism.Key;
								SAU_MAP sauMap = ism.Value;
								SAU sau30 = sauNode30.sau_parameter_array_info[sauID];
								int lognum = sauMap.lognum;
								REGIME_POINT regimePoint = new REGIME_POINT();
								regimePoint.desc = sau30.desc;
								regimePoint.unit_type = sau30.unit_type;
								regimePoint.MinValue = sau30.MinValue;
								regimePoint.MaxValue = sau30.MaxValue;
								regimePoint.suffix = sau30.suffix;
								regimePoint.abs_level_region_data = sau30.abs_level_region_data;
								machineModel.regime_points[lognum] = regimePoint;
								UInt16 tagID = Convert.ToUInt16(400L + sauMap.device_num - 1L);
								tagsCollection[tagID] = TagConverter.MakeRegimeParameterIntTag(Convert.ToUInt16(lognum),
									default(ParameterTagIDs));
								deviceModel31.sau_channel_maps[sauMap.device_num] = lognum;
							}
						}
					}

					// Fill first screen view
					CfgStructs30.FIRST_SCREEN_VIEW firstScreenView30 =
						m_Cfg30.views.shop_view.first_screen_views[device30.first_screen_view_id];
					// The first screen view is taken from the shop view chosen by the device
					// model's first_screen_view_id. An unknown id throws KeyNotFoundException.
					CfgStructs31.FIRST_SCREEN_VIEW firstScreenView31 = machineModel.machine_view.first_screen_view;
					firstScreenView31.desc = firstScreenView30.desc;
					firstScreenView31.show_elements = firstScreenView30.show_nodes;
					firstScreenView31.show_workhours = firstScreenView30.show_WorkHours;
					foreach (KeyValuePair<int, CfgStructs30.FIRST_SCREEN_VIEW_TAG> iTag in firstScreenView30.tags)
					{
						UInt16 tagID = Convert.ToUInt16(iTag.Key);
						CfgStructs30.FIRST_SCREEN_VIEW_TAG tag30 = iTag.Value;
						Int64 tagValue = 0;
						// Each v.30 view tag id is resolved through this model's tag collection
						// and stored under its order value, so a repeated order keeps the last
						// tag. A tag id with no entry produces a warning and is left out, which is
						// why the collection must be complete before this point.
						if (tagsCollection.TryGetValue(tagID, out tagValue))
						{
							CfgStructs31.FIRST_SCREEN_VIEW_TAG tag31 = new CfgStructs31.FIRST_SCREEN_VIEW_TAG();
							tag31.name = tag30.name;
							tag31.tag.as_i64 = tagValue;
							tag31.tag.as_str = TagConverter.IntTag2StrTag(tagValue);
							firstScreenView31.tags[tag30.order] = tag31;
						}
						else
						{
							convertedFile.Warnings.Add(String.Format(
								ResourceLoaderStr.GetString("Cfg_IncorrectFirstScreenViewTag"),
								tagID, machineModelID, machineModel.desc,
								device30.first_screen_view_id, firstScreenView30.desc));
						}
					}

					// Fill families
					FAMILY_PARAMS_ARRAY_INFO families30 = device30.family_params_array_info;
					FAMILIES families31 = machineModel.machine_view.families;
					foreach (CfgStructs30.FAMILY family30 in families30)
					{
						CfgStructs31.FAMILY family31 = new CfgStructs31.FAMILY();
						family31.desc = family30.desc;
						// Family id 0 is shown on all screens and every other family only on the
						// third. WriteModels chooses its family template from this value.
						family31.show_on_screens = family30.id == 0 ? "all" : "third";
						families31[family30.id] = family31;
						foreach (int tag in family30.tags)
						{
							UInt16 tagID = Convert.ToUInt16(tag);
							Int64 tagValue = 0;
							// Family tags are resolved the same way as view tags. Unknown ids are
							// dropped with a warning, and the remaining tags keep their v.30
							// order.
							if (tagsCollection.TryGetValue(tagID, out tagValue))
							{
								FAMILY_TAG familyTag = new FAMILY_TAG();
								familyTag.as_i64 = tagValue;
								familyTag.as_str = TagConverter.IntTag2StrTag(tagValue);
								family31.tags.Add(familyTag);
							}
							else
							{
								convertedFile.Warnings.Add(String.Format(
									ResourceLoaderStr.GetString("Cfg_IncorrectFamilyTag"),
									tagID, machineModelID, machineModel.desc,
									family30.id, family30.desc));
							}
						}
					}

					// Fill recommendation maps
					if (device30.asset_recommendation_info != null)
					{
						// Recommendation maps copy every slot-to-id pair, including ids that are
						// missing from the handbook and so got no MC tag above.
						deviceModel31.recommendation_maps = new RECOMMENDATION_MAPS();
						foreach (KeyValuePair<int, int> iRec in device30.asset_recommendation_info)
						{
							deviceModel31.recommendation_maps[iRec.Key] = iRec.Value;
						}
					}

					// Convert device readiness
					if (device30.readiness != null)
					{
						// This runs after all node maps have been turned into elements, so
						// MakeReadinessElementNumber sees every element number already in use for
						// this model.
						int readinessElementNum = MakeReadinessElementNumber(machineModel.elements);
						deviceModel31.readiness_element_maps = new ELEMENT_MAPS();
						ELEMENT_MAP readinessMap = new ELEMENT_MAP();
						machineModel.readiness_elements.Add(readinessElementNum);
						// The readiness map is keyed by the device-side element number and points
						// to the chosen machine element number. It goes into
						// readiness_element_maps, which WriteModels writes inside the element maps
						// block.
						deviceModel31.readiness_element_maps[device30.readiness.device_element_num] = readinessMap;
						readinessMap.element_num = readinessElementNum;
						if (device30.readiness.diagnose_map_info != null)
						{
							foreach (KeyValuePair<int, int> iDiag in device30.readiness.diagnose_map_info)
							{
								readinessMap.diagnosis_maps[iDiag.Key] = iDiag.Value;
							}
						}
					}
				}
			}

			// Fill up data_transfer_settings
			m_Cfg31.models.data_transfer_settings.default_sau_settings =
				m_Cfg30.models.default_sau_settings;
		}

		/// <summary>
		/// Make the RGB string and write it to the string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		/// <param name="rgb">COLORREF structure</param>
		/// <param name="rgbID">RGB ID</param>
		void WriteRGB(StringBuilder sbHandbooks, CfgCommonStructs.COLORREF rgb, string rgbID)
		{
			// The template is chosen by rgbID, so "RGBBackground" loads
			// Handbook_RGBBackgroundTemplate. It receives R, G and B as arguments 0, 1 and 2.
			string handbook_RGBtemplate =
				ResourceLoaderStr.GetString(String.Format("Handbook_{0}Template", rgbID));
			string rgbText = String.Format(handbook_RGBtemplate, rgb.R, rgb.G, rgb.B);
			sbHandbooks.Append(rgbText);
		}

		/// <summary>
		/// Make Handbook string and write it to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		/// <param name="handbook">Handbook structure from the v.30 structs</param>
		/// <param name="handbookID">Handbook ID for the ResourceLoader to be able to find the template strings</param>
		void WriteHandBook(StringBuilder sbHandbooks, HANDBOOK handbook, string handbookID)
		{
			// All three templates are looked up by handbookID; for example, "UnitType" loads
			// Handbook_UnitType_TemplateBegin, Handbook_UnitType_ItemTemplate and
			// Handbook_UnitType_TemplateEnd. Each item gets its id as {0} and its already encoded
			// text as {1}.
			string handbookStart =
				ResourceLoaderStr.GetString(String.Format("Handbook_{0}_TemplateBegin", handbookID));
			string handbookEnd =
				ResourceLoaderStr.GetString(String.Format("Handbook_{0}_TemplateEnd", handbookID));
			string handbookItem =
				ResourceLoaderStr.GetString(String.Format("Handbook_{0}_ItemTemplate", handbookID));

			sbHandbooks.Append(handbookStart);
			// An empty handbook still produces its begin and end templates.
			foreach(KeyValuePair<int, string> item in handbook)
			{
				string itemText = String.Format(handbookItem, item.Key, item.Value);
				sbHandbooks.Append(itemText); 
			}
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes region types to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		void WriteRegionTypes(StringBuilder sbHandbooks)
		{
			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_RegionType_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_RegionType_TemplateEnd");
			string handbookItem =
				ResourceLoaderStr.GetString("Handbook_RegionType_ItemTemplate");

			sbHandbooks.Append(handbookStart);
			foreach(KeyValuePair<int, REGION_TYPE> item in m_Cfg30.handbooks.region_type_info)
			{
				// The item template gets the id, description and abbreviation as {0}, {1} and {2}.
				// The values were XML-encoded when they were read.
				string itemText = String.Format(handbookItem, item.Key, item.Value.desc, item.Value.abbr);
				sbHandbooks.Append(itemText);
			}
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes asset states to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		/// <param name="scadaCultureInfo">Scada language</param>
		void WriteAssetStates(StringBuilder sbHandbooks, CultureInfo scadaCultureInfo)
		{
			// Make hard-coded AssetState handbook
			ASSET_STATES assetStates = new ASSET_STATES();
			// For Russian language
			if (scadaCultureInfo.LCID == 0x419)
			{
				assetStates[-1] = new ASSET_STATE("Ош. конф.", "ERR", 0,
					new COLORREF(0, 192, 192), new COLORREF(0, 64, 64));
				assetStates[3] = new ASSET_STATE("Не обследуется", "НОБ", 1,
					new COLORREF(192, 192, 192), new COLORREF(128, 128, 128));
				assetStates[0] = new ASSET_STATE("В норме", "НРМ", 2,
					new COLORREF(0, 255, 128), new COLORREF(0, 0, 0));
				assetStates[1] = new ASSET_STATE("Требует принятия мер", "ТПМ", 3,
					new COLORREF(255, 255, 128), new COLORREF(0, 0, 128));
				assetStates[2] = new ASSET_STATE("Недопустимое", "НДП", 4,
					new COLORREF(255, 0, 0), new COLORREF(255, 255, 0));
			}
			else
			{
				// Any culture other than the one tested above gets the English texts. The ids,
				// warning levels and colours are the same in both branches.
				assetStates[-1] = new ASSET_STATE("Config. error", "Err.", 0,
					new COLORREF(0, 192, 192), new COLORREF(0, 64, 64));
				assetStates[3] = new ASSET_STATE("Unknown", "Unk.", 1,
					new COLORREF(192, 192, 192), new COLORREF(128, 128, 128));
				assetStates[0] = new ASSET_STATE("OK", "OK", 2,
					new COLORREF(0, 255, 128), new COLORREF(0, 0, 0));
				assetStates[1] = new ASSET_STATE("Serious", "Ser.", 3,
					new COLORREF(255, 255, 128), new COLORREF(0, 0, 128));
				assetStates[2] = new ASSET_STATE("Critical", "Crit.", 4,
					new COLORREF(255, 0, 0), new COLORREF(255, 255, 0));
			}

			// The states written here are fixed by language and are not taken from the v.30 asset
			// state handbook. Each item writes its id, description, short text and warning level,
			// followed by a background colour block and a font colour block.
			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_AssetState_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_AssetState_TemplateEnd");
			string handbookItemStart =
				ResourceLoaderStr.GetString("Handbook_AssetState_ItemTemplateBegin");
			string handbookItemEnd =
				ResourceLoaderStr.GetString("Handbook_AssetState_ItemTemplateEnd");

			sbHandbooks.Append(handbookStart);
			foreach(KeyValuePair<int, ASSET_STATE> item in assetStates)
			{

				string itemText = String.Format(handbookItemStart, 
					item.Key, item.Value.desc, item.Value.short_desc, item.Value.WarningLevel);
				sbHandbooks.Append(itemText);
				WriteRGB(sbHandbooks, item.Value.RGB_Background, "RGBBackground");
				WriteRGB(sbHandbooks, item.Value.RGB_Font, "RGBFont");

				sbHandbooks.Append(handbookItemEnd);
			}
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes asset regimes to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		/// <param name="scadaCultureInfo">Scada language</param>
		void WriteAssetRegimes(StringBuilder sbHandbooks, CultureInfo scadaCultureInfo)
		{
			// Make hard-coded AssetRegimes
			HANDBOOK assetRegimes = new HANDBOOK();
			// For Russian language
			if (scadaCultureInfo.LCID == 0x419)
			{
				assetRegimes[-1] = "Неопределён";
				assetRegimes[0] = "В работе";
				assetRegimes[1] = "Остановлен";
			}
			else
			{
				// As with asset states, only the texts depend on the culture, and ids -1, 0 and 1
				// are written in both cases.
				assetRegimes[-1] = "Undefined";
				assetRegimes[0] = "Running";
				assetRegimes[1] = "Stopped";
			}

			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_AssetRegime_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_AssetRegime_TemplateEnd");
			string handbookItem =
				ResourceLoaderStr.GetString("Handbook_AssetRegime_ItemTemplate");

			sbHandbooks.Append(handbookStart);
			foreach(KeyValuePair<int, string> item in assetRegimes)
			{
				string itemText = String.Format(handbookItem, item.Key, item.Value);
				sbHandbooks.Append(itemText);
			}
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes SDKO states to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		/// <param name="scadaCultureInfo">Scada language</param>
		void WriteSdkoStates(StringBuilder sbHandbooks, CultureInfo scadaCultureInfo)
		{
			// Make hard-coded SdkoStates
			SDKO_STATES sdkoStates = new SDKO_STATES();
			// For Russian language
			if (scadaCultureInfo.LCID == 0x419)
			{
				sdkoStates[-1] = new SDKO_STATE("Система ВЫКЛ", "Нет связи",
					new COLORREF(128, 128, 128), new COLORREF(128, 128, 128));
				sdkoStates[0] = new SDKO_STATE("Система ВКЛ", "Испр",
					new COLORREF(0, 128, 0), new COLORREF(255, 255, 0));
				sdkoStates[1] = new SDKO_STATE("Система ВКЛ", "Неиспр",
					new COLORREF(128, 64, 0), new COLORREF(255, 255, 0));
				sdkoStates[2] = new SDKO_STATE("Система ВКЛ", "Отказ",
					new COLORREF(128, 64, 0), new COLORREF(255, 255, 0));
			}
			else
			{
				// Ids -1 to 2 and their colours are identical in both branches. States 1 and 2
				// share their colours and differ only in their short text.
				sdkoStates[-1] = new SDKO_STATE("Monitoring: OFF", "Off",
					new COLORREF(128, 128, 128), new COLORREF(128, 128, 128));
				sdkoStates[0] = new SDKO_STATE("Monitoring: ON", "Normal",
					new COLORREF(0, 128, 0), new COLORREF(255, 255, 0));
				sdkoStates[1] = new SDKO_STATE("Monitoring: ON", "Fault",
					new COLORREF(128, 64, 0), new COLORREF(255, 255, 0));
				sdkoStates[2] = new SDKO_STATE("Monitoring: ON", "Failure",
					new COLORREF(128, 64, 0), new COLORREF(255, 255, 0));
			}

			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_SdkoState_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_SdkoState_TemplateEnd");
			string handbookItemStart =
				ResourceLoaderStr.GetString("Handbook_SdkoState_ItemTemplateBegin");
			string handbookItemEnd =
				ResourceLoaderStr.GetString("Handbook_SdkoState_ItemTemplateEnd");

			sbHandbooks.Append(handbookStart);
			foreach(KeyValuePair<int, SDKO_STATE> item in sdkoStates)
			{

				// The SDKO state item template takes the id, description and abbreviation before
				// the two colour blocks.
				string itemText = String.Format(handbookItemStart, 
					item.Key, item.Value.desc, item.Value.abbr);
				sbHandbooks.Append(itemText);
				WriteRGB(sbHandbooks, item.Value.RGB_Background, "RGBBackground");
				WriteRGB(sbHandbooks, item.Value.RGB_Font, "RGBFont");

				sbHandbooks.Append(handbookItemEnd);
			}
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes parameter states to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		void WriteParameterStates(StringBuilder sbHandbooks)
		{
			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_ParamState_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_ParamState_TemplateEnd");
			string handbookItemStart =
				ResourceLoaderStr.GetString("Handbook_ParamState_ItemTemplateBegin");
			string handbookItemEnd =
				ResourceLoaderStr.GetString("Handbook_ParamState_ItemTemplateEnd");

			sbHandbooks.Append(handbookStart);
			
			foreach(KeyValuePair<int, PARAMETER_STATE> item in m_Cfg30.handbooks.parameter_state_info)
			{
				// An id of -1 is written as 0, so a v.30 state -1 appears as 0 in the output while
				// every other id keeps its value.
				int itemID = item.Key == -1 ? 0 : item.Key;
				string itemText = String.Format(handbookItemStart, itemID, item.Value.desc);
				sbHandbooks.Append(itemText);
				WriteRGB(sbHandbooks, item.Value.RGB_Background, "RGBBackground");
				WriteRGB(sbHandbooks, item.Value.RGB_Font, "RGBFont");

				sbHandbooks.Append(handbookItemEnd);
			}
			
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes region states to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		void WriteRegionStates(StringBuilder sbHandbooks)
		{
			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_RegionState_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_RegionState_TemplateEnd");
			string handbookItemStart =
				ResourceLoaderStr.GetString("Handbook_RegionState_ItemTemplateBegin");
			string handbookItemEnd =
				ResourceLoaderStr.GetString("Handbook_RegionState_ItemTemplateEnd");

			sbHandbooks.Append(handbookStart);
			
			foreach(KeyValuePair<int, REGION_STATE> item in m_Cfg30.handbooks.region_state_info)
			{
				// Same rewrite of -1 to 0 as for parameter states.
				int itemID = item.Key == -1 ? 0 : item.Key;
				string itemText = String.Format(handbookItemStart, itemID, 
					item.Value.desc, item.Value.abbr);
				sbHandbooks.Append(itemText);
				WriteRGB(sbHandbooks, item.Value.RGB_Background, "RGBBackground");
				WriteRGB(sbHandbooks, item.Value.RGB_Font, "RGBFont");

				sbHandbooks.Append(handbookItemEnd);
			}
			
			sbHandbooks.Append(handbookEnd);
		}

		/// <summary>
		/// Writes device types to the sdkoHnadbooks string builder
		/// </summary>
		/// <param name="sbHandbooks">String builder</param>
		void WriteDeviceTypes(StringBuilder sbHandbooks)
		{
			string handbookStart =
				ResourceLoaderStr.GetString("Handbook_DeviceType_TemplateBegin");
			string handbookEnd =
				ResourceLoaderStr.GetString("Handbook_DeviceType_TemplateEnd");
			string handbookItem =
				ResourceLoaderStr.GetString("Handbook_DeviceType_ItemTemplate");

			sbHandbooks.Append(handbookStart);
			foreach(KeyValuePair<int, DEVICE_TYPE> item in m_Cfg30.device_type_info)
			{
				// Device type 1 gets a fixed description in place of its v.30 one, and all other
				// types keep theirs.
				string deviceDesc =
					item.Key == 1 ? "CTD-3168" : item.Value.desc;

				// The CLSID is written in the braced "B" form and upper-cased. The slave delay and
				// NSymb values are copied unchanged.
				string itemText = String.Format(handbookItem, item.Key, deviceDesc,
					item.Value.CLSID.ToString("B").ToUpper(),
					item.Value.SlaveDelay_ms, item.Value.NSymb);
				sbHandbooks.Append(itemText);
			}
			sbHandbooks.Append(handbookEnd);
		}

		void MakeBooleanHandbook(StringBuilder sbHandbooks)
		{
			// The boolean handbook has no v.30 source and is written from one fixed template.
			string booleanHandbook = ResourceLoaderStr.GetString("Handbook_Boolean_Template");
			sbHandbooks.Append(booleanHandbook);
		}

		/// <summary>
		/// Writes the whole Models section from m_Cfg31 in order. It writes element models with
		/// their point models, then vibro parameter views, then machine models with their elements,
		/// points, device models, channel maps and views, and finally the data transfer settings.
		/// Each part is an opening template, repeated item templates and a closing template, and
		/// these must stay paired for ConvertSysCfgFile to parse the result.
		/// </summary>
		void WriteModels(StringBuilder sbModels)
		{
			sbModels.Append(ResourceLoaderStr.GetString("Models_TemplateBegin"));
			// ElementModels
			sbModels.Append(ResourceLoaderStr.GetString("Models_ElementModels_TemplateBegin"));

			foreach(KeyValuePair<int, ELEMENT_MODEL> ie in m_Cfg31.models.element_models.elements)
			{
				int elementModelID = ie.Key;
				ELEMENT_MODEL element = ie.Value;
				sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_ElementModel_TemplateBegin"),
					elementModelID, element.desc));
				// PointModels
				if (element.point_models.view_id == 0)
				{
					// A view_id of 0 selects the template without a view attribute; any other
					// value is written into the second template.
					sbModels.Append(ResourceLoaderStr.GetString("Models_PointModels_TemplateBegin1"));
				}
				else
				{
					sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_PointModels_TemplateBegin2"),
						element.point_models.view_id));
				}

				foreach(KeyValuePair<int, POINT_MODEL> ipm in element.point_models.point_model_array)
				{
					int pointModelID = ipm.Key;
					POINT_MODEL point = ipm.Value;
					// A point whose view_id is 0 or equal to its element's view_id inherits the
					// element's view and omits the attribute. With an element view of 2, a point
					// with view 2 uses the first template and a point with view 4 writes 4
					// explicitly.
					if (point.view_id == 0 || point.view_id == element.point_models.view_id)
					{
						sbModels.Append(
							String.Format(ResourceLoaderStr.GetString("Models_PointModel_TemplateBegin1"),
							pointModelID, point.desc, point.suffix));
					}
					else
					{
						sbModels.Append(
							String.Format(ResourceLoaderStr.GetString("Models_PointModel_TemplateBegin2"),
							pointModelID, point.desc, point.suffix, point.view_id));
					}
					// One channel entry is written per direction collected for the point, in the
					// order the vibro inputs were met.
					foreach (int channel in point.channels)
					{
						sbModels.Append(
							String.Format(
							ResourceLoaderStr.GetString("Models_Channel_Template"), channel));
					}
					sbModels.Append(ResourceLoaderStr.GetString("Models_PointModel_TemplateEnd"));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_PointModels_TemplateEnd"));
				sbModels.Append(ResourceLoaderStr.GetString("Models_ElementModel_TemplateEnd"));
			} // ElementModels
			
			// vibro_parameters_view in ElementModels
			sbModels.Append(ResourceLoaderStr.GetString("Models_VPViews_TemplateBegin"));
			foreach(KeyValuePair<int, VIBRO_PARAMETERS_VIEW> ie in m_Cfg31.models.element_models.vibro_parameter_views)
			{
				int vibroParameterViewID = ie.Key;
				VIBRO_PARAMETERS_VIEW vibroParameterView = ie.Value;
				sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_VPView_TemplateBegin"),
					vibroParameterViewID, vibroParameterView.desc));
				foreach(KeyValuePair<int, string> ivpv in vibroParameterView.vibro_parameter_views)
				{
					sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_VPView_ItemTemplate"),
						ivpv.Key, ivpv.Value));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_VPView_TemplateEnd"));
			}
			sbModels.Append(ResourceLoaderStr.GetString("Models_VPViews_TemplateEnd"));
			sbModels.Append(ResourceLoaderStr.GetString("Models_ElementModels_TemplateEnd"));

			// Machine models
			sbModels.Append(ResourceLoaderStr.GetString("Models_MachineModels_TemplateBegin"));

			foreach(KeyValuePair<int, MACHINE_MODEL> ie in m_Cfg31.models.machine_models)
			{
				int machineModelID = ie.Key;
				MACHINE_MODEL machine = ie.Value;
				sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_MachineModel_TemplateBegin"),
					machineModelID, machine.desc));
				sbModels.Append(ResourceLoaderStr.GetString("Models_Elements_TemplateBegin"));
				// Each element line carries its number, element model id, description and
				// sdko_num, followed by its point-to-lognum entries.
				foreach(KeyValuePair<int, ELEMENT> ie2 in machine.elements)
				{
					int elementID = ie2.Key;
					ELEMENT element = ie2.Value;
					sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_Element_TemplateBegin"),
						elementID, element.model_id, element.desc, element.sdko_num));
					foreach(KeyValuePair<int, int> ip in element.points)
					{
						sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_Point_Template"),
							ip.Key, ip.Value));
					}
					sbModels.Append(ResourceLoaderStr.GetString("Models_Element_TemplateEnd"));
				}
				// The readiness list is written only when MakeReadinessElementNumber added at
				// least one number for this model.
				if (machine.readiness_elements.Count > 0)
				{
					sbModels.Append(ResourceLoaderStr.GetString("Models_Readiness_Elements_TemplateBegin"));
					foreach (int id in machine.readiness_elements)
					{
						sbModels.Append(String.Format(
							ResourceLoaderStr.GetString("Models_Readiness_Element_Template"), id));
					}
					sbModels.Append(ResourceLoaderStr.GetString("Models_Readiness_Elements_TemplateEnd"));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_Elements_TemplateEnd"));

				// tacho_points
				sbModels.Append(ResourceLoaderStr.GetString("Models_TachoPoints_TemplateBegin"));
				foreach(KeyValuePair<int, TACHO_POINT> ie2 in machine.tacho_points)
				{
					int tachoPointID = ie2.Key;
					TACHO_POINT tachoPoint = ie2.Value;
					sbModels.Append(
						String.Format(ResourceLoaderStr.GetString("Models_TachoPoint_Template"),
						tachoPointID, tachoPoint.desc, tachoPoint.suffix));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_TachoPoints_TemplateEnd"));

				// regime_points
				sbModels.Append(ResourceLoaderStr.GetString("Models_RegimePoints_TemplateBegin"));
				foreach(KeyValuePair<int, REGIME_POINT> ie2 in machine.regime_points)
				{
					int regimePointID = ie2.Key;
					REGIME_POINT regimePoint = ie2.Value;
					sbModels.Append(
						String.Format(ResourceLoaderStr.GetString("Models_RegimePoint_TemplateBegin"),
						regimePointID, regimePoint.desc, regimePoint.unit_type,
						regimePoint.MinValue, regimePoint.MaxValue, regimePoint.suffix));
					
					// abs_level_region_data is optional. When it is present, its properties are
					// built as a space-separated string and passed into one region template.
					if (regimePoint.abs_level_region_data != null)
					{
						REGION_DATA region = regimePoint.abs_level_region_data;
						StringBuilder sbRegionProps = new StringBuilder();
						
						// time_delay
						sbRegionProps.Append(" ").Append(String.Format(
							ResourceLoaderStr.GetString("Models_AbsLevelRegionDelayUp_Template"),
							region.time_delay));
						// time_delay and hysteresis are always written, time_delay_dn only when it
						// is non-zero, and each level only when its has_ flag is set. Floats are
						// formatted with the thread culture, which ConvertFiles sets to use a '.'
						// decimal separator.
						if (region.time_delay_dn != 0)
						{
							sbRegionProps.Append(" ").Append(String.Format(
								ResourceLoaderStr.GetString("Models_AbsLevelRegionDelayDn_Template"),
								region.time_delay_dn));
						}
						
						//hysteresis
						sbRegionProps.Append(" ").Append(String.Format(
							ResourceLoaderStr.GetString("Models_AbsLevelRegionHysteresis_Template"),
							region.hysteresis));

						// high_alarm_level
						if (region.has_high_alarm_level)
						{							
							sbRegionProps.Append(" ").Append(String.Format(
								ResourceLoaderStr.GetString("Models_AbsLevelRegionHighAlarm_Template"),
								region.high_alarm_level));
						}
						
						// high_warning_level
						if (region.has_high_warning_level)
						{							
							sbRegionProps.Append(" ").Append(String.Format(
								ResourceLoaderStr.GetString("Models_AbsLevelRegionHighWarning_Template"),
								region.high_warning_level));
						}
						
						// low_warning_level
						if (region.has_low_warning_level)
						{							
							sbRegionProps.Append(" ").Append(String.Format(
								ResourceLoaderStr.GetString("Models_AbsLevelRegionLowWarning_Template"),
								region.low_warning_level));
						}
						
						// low_alarm_level
						if (region.has_low_alarm_level)
						{							
							sbRegionProps.Append(" ").Append(String.Format(
								ResourceLoaderStr.GetString("Models_AbsLevelRegionLowAlarm_Template"),
								region.low_alarm_level));
						}
						
						sbModels.Append(String.Format(
							ResourceLoaderStr.GetString("Models_AbsLevelRegion_Template"),
							sbRegionProps.ToString()));						
					}
					
					sbModels.Append(
						ResourceLoaderStr.GetString("Models_RegimePoint_TemplateEnd"));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_RegimePoints_TemplateEnd"));

				// regime_point_groups
				sbModels.Append(ResourceLoaderStr.GetString("Models_RegimePointGroups_Template"));

				// Device models
				sbModels.Append(ResourceLoaderStr.GetString("Models_DeviceModels_TemplateBegin"));
				// The device models here are the ones FillUpCfg31Structs stored under key 1 of
				// each machine model.
				foreach(KeyValuePair<int, DEVICE_MODEL> ie2 in machine.device_models)
				{
					int deviceModelID = ie2.Key;
					DEVICE_MODEL deviceModel = ie2.Value;
					sbModels.Append(
						String.Format(ResourceLoaderStr.GetString("Models_DeviceModel_TemplateBegin"),
						deviceModelID, deviceModel.type));

					// Element maps
					if (deviceModel.element_maps != null)
					{
						sbModels.Append(ResourceLoaderStr.GetString("Models_ElementMaps_TemplateBegin"));
						foreach(KeyValuePair<int, ELEMENT_MAP> ie3 in deviceModel.element_maps)
						{
							int deviceElementNum = ie3.Key;
							ELEMENT_MAP elementMap = ie3.Value;
							sbModels.Append(
								String.Format(
								ResourceLoaderStr.GetString("Models_ElementMap_TemplateBegin"),
								deviceElementNum, elementMap.element_num));
							foreach (KeyValuePair<int, int> idm in elementMap.diagnosis_maps)
							{
								sbModels.Append(
									String.Format(
									ResourceLoaderStr.GetString("Models_ElementMap_TemplateDiag"),
									idm.Key, idm.Value));
							}
							sbModels.Append(String.Format(
								ResourceLoaderStr.GetString("Models_ElementMap_TemplateEnd")));
						}

						// readiness_element_maps
						if (deviceModel.readiness_element_maps != null)
						{
							// Readiness maps are written only inside the element maps block, so
							// they appear only when element_maps is non-null.
							foreach(KeyValuePair<int, ELEMENT_MAP> ie3 in deviceModel.readiness_element_maps)
							{
								int deviceElementNum = ie3.Key;
								ELEMENT_MAP elementMap = ie3.Value;
								sbModels.Append(
									String.Format(
									ResourceLoaderStr.GetString("Models_Readiness_ElementMap_TemplateBegin"),
									deviceElementNum, elementMap.element_num));
								foreach (KeyValuePair<int, int> idm in elementMap.diagnosis_maps)
								{
									sbModels.Append(
										String.Format(
										ResourceLoaderStr.GetString("Models_ElementMap_TemplateDiag"),
										idm.Key, idm.Value));
								}
								sbModels.Append(String.Format(
									ResourceLoaderStr.GetString("Models_Readiness_ElementMap_TemplateEnd")));
							}

						} // readiness_element_maps
	
						sbModels.Append(ResourceLoaderStr.GetString("Models_ElementMaps_TemplateEnd"));
					} // Element maps

					// vibro_channel_maps
					if (deviceModel.vibro_channel_maps != null)
					{
						// Each channel map section is optional and is written only when
						// FillUpCfg31Structs created it for a node map of that kind.
						sbModels.Append(ResourceLoaderStr.GetString("Models_VibroChannelMaps_TemplateBegin"));
						foreach(KeyValuePair<int, VIBRO_CHANNEL_MAP> ivcm in deviceModel.vibro_channel_maps)
						{
							sbModels.Append(
								String.Format(
								ResourceLoaderStr.GetString("Models_VibroChannelMap_Template"),
								ivcm.Key, ivcm.Value.point_num, ivcm.Value.direction));
						}
						sbModels.Append(ResourceLoaderStr.GetString("Models_VibroChannelMaps_TemplateEnd"));
					}

					// tacho_channel_maps
					if (deviceModel.tacho_channel_maps != null)
					{
						sbModels.Append(ResourceLoaderStr.GetString("Models_TachoChannelMaps_TemplateBegin"));
						foreach(KeyValuePair<int, int> ivcm in deviceModel.tacho_channel_maps)
						{
							sbModels.Append(
								String.Format(
								ResourceLoaderStr.GetString("Models_TachoChannelMap_Template"),
								ivcm.Key, ivcm.Value));
						}
						sbModels.Append(ResourceLoaderStr.GetString("Models_TachoChannelMaps_TemplateEnd"));
					}

					// sau_channel_maps
					if (deviceModel.sau_channel_maps != null)
					{
						sbModels.Append(ResourceLoaderStr.GetString("Models_SauChannelMaps_TemplateBegin"));
						foreach(KeyValuePair<int, int> ivcm in deviceModel.sau_channel_maps)
						{
							sbModels.Append(
								String.Format(
								ResourceLoaderStr.GetString("Models_SauChannelMap_Template"),
								ivcm.Key, ivcm.Value));
						}
						sbModels.Append(ResourceLoaderStr.GetString("Models_SauChannelMaps_TemplateEnd"));
					}

					// recommendation_maps
					if (deviceModel.recommendation_maps != null)
					{
						sbModels.Append(ResourceLoaderStr.GetString("Models_RecommendationMaps_TemplateBegin"));
						foreach(KeyValuePair<int, int> ivcm in deviceModel.recommendation_maps)
						{
							sbModels.Append(
								String.Format(
								ResourceLoaderStr.GetString("Models_RecommendationMap_Template"),
								ivcm.Key, ivcm.Value));
						}
						sbModels.Append(ResourceLoaderStr.GetString("Models_RecommendationMaps_TemplateEnd"));
					}

					sbModels.Append(ResourceLoaderStr.GetString("Models_DeviceModel_TemplateEnd"));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_DeviceModels_TemplateEnd"));

				// View
				sbModels.Append(ResourceLoaderStr.GetString("Models_View_TemplateBegin"));
				CfgStructs31.FIRST_SCREEN_VIEW firstScreenView = machine.machine_view.first_screen_view;
				sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_FirstScreenView_TemplateBegin"),
					firstScreenView.show_workhours, firstScreenView.show_elements));
				// Tags are written in order-key order, each with its string tag form, display name
				// and order value.
				foreach (KeyValuePair<int, CfgStructs31.FIRST_SCREEN_VIEW_TAG> ifswTags in firstScreenView.tags)
				{
					sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_FirstScreenViewTag_Template"),
						ifswTags.Value.tag.as_str, ifswTags.Value.name, ifswTags.Key));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_FirstScreenView_TemplateEnd"));
				
				FAMILIES families = machine.machine_view.families;
				sbModels.Append(ResourceLoaderStr.GetString("Models_Families_TemplateBegin"));
				foreach (KeyValuePair<int, CfgStructs31.FAMILY> iFamily in families)
				{
					int famID = iFamily.Key;
					CfgStructs31.FAMILY family = iFamily.Value;
					// "third" uses the template without a screens attribute; any other value, such
					// as "all" for family 0, is written explicitly.
					if (family.show_on_screens == "third")
					{
						sbModels.Append(String.Format(
							ResourceLoaderStr.GetString("Models_Family_TemplateBegin1"),
							famID, family.desc));
					}
					else
					{
						sbModels.Append(String.Format(
							ResourceLoaderStr.GetString("Models_Family_TemplateBegin2"),
							famID, family.desc, family.show_on_screens));
					}
					foreach(FAMILY_TAG fTag in family.tags)
					{
						sbModels.Append(String.Format(
							ResourceLoaderStr.GetString("Models_FamilyTag_Template"),
							fTag.as_str));
					}
					sbModels.Append(ResourceLoaderStr.GetString("Models_Family_TemplateEnd"));
				}
				sbModels.Append(ResourceLoaderStr.GetString("Models_Families_TemplateEnd"));

				sbModels.Append(ResourceLoaderStr.GetString("Models_View_TemplateEnd"));

				sbModels.Append(ResourceLoaderStr.GetString("Models_MachineModel_TemplateEnd"));
			}			
			// The data transfer settings come from the v.30 default SAU settings that
			// FillUpCfg31Structs placed in m_Cfg31.
			sbModels.Append(ResourceLoaderStr.GetString("Models_MachineModels_TemplateEnd"));

			// Data transfer settings
			sbModels.Append(String.Format(ResourceLoaderStr.GetString("Models_DataTransferSettings_Template"),
				m_Cfg31.models.data_transfer_settings.default_sau_settings.MinInteger,
				m_Cfg31.models.data_transfer_settings.default_sau_settings.MaxInteger));
			// End of Models
			sbModels.Append(ResourceLoaderStr.GetString("Models_TemplateEnd"));
		}

		void WriteProfibusMaster(StringBuilder sbTopology)
		{
			// Writes the Profibus values that FillUpCfg31Structs copied into m_Cfg31.
			PROFIBUSMASTER profibusMaster = m_Cfg31.topology.ProfibusMaster;

			string profibusMasterTemplate =
				ResourceLoaderStr.GetString("Topology_ProfibusMaster_Template");
			string profibusMasterText =
				String.Format(profibusMasterTemplate,
				profibusMaster.Baudrate, profibusMaster.Address,
				profibusMaster.HSA, profibusMaster.TraceFDL);
			sbTopology.Append(profibusMasterText);
		}

		void WriteCommPortsTopology(StringBuilder sbTopology)
		{
			CfgStructs31.COM_PORT_ARRAY_INFO com_port_array_info = m_Cfg31.topology.com_port_array_info;

			sbTopology.Append(ResourceLoaderStr.GetString("Topology_Ports_TemplateBegin"));
			// Writes ports with their devices as machine id and Profibus address. The v.30 device
			// name and model appear instead in the shop's machines, written by WriteShops.
			foreach(KeyValuePair<int, CfgStructs31.PORT> ipi in com_port_array_info)
			{
				int portNumber = ipi.Key;
				CfgStructs31.PORT port = ipi.Value;
				sbTopology.Append(
					String.Format(ResourceLoaderStr.GetString("Topology_Port_TemplateBegin"), portNumber));
				foreach(KeyValuePair<int, CfgStructs31.DEVICE> idi in port.devices)
				{
					int machineID = idi.Key;
					CfgStructs31.DEVICE device = idi.Value;
					sbTopology.Append(String.Format(ResourceLoaderStr.GetString("Topology_Device_Template"),
						machineID, device.address_pb));
				}
				sbTopology.Append(ResourceLoaderStr.GetString("Topology_Port_TemplateEnd"));
			}
			sbTopology.Append(ResourceLoaderStr.GetString("Topology_Ports_TemplateEnd"));
		}

		void WriteShops(StringBuilder sbTopology)
		{
			// Writes each shop with its machines and device maps, then the shop view with its
			// optional machine view rows, then the optional workhours block. The workhours block
			// has three groups, each listing workhours per machine id.
			SHOPS shops = m_Cfg31.topology.shops;

			sbTopology.Append(ResourceLoaderStr.GetString("Topology_Shops_TemplateBegin"));
			foreach(KeyValuePair<int, SHOP> si in shops)
			{
				int shopId = si.Key;
				SHOP shop = si.Value;
				sbTopology.Append(String.Format(ResourceLoaderStr.GetString("Topology_Shop_TemplateBegin"),
					shopId, shop.desc));
				sbTopology.Append(ResourceLoaderStr.GetString("Topology_Machines_TemplateBegin"));
				foreach(KeyValuePair<int, MACHINE> mi in shop.machines)
				{
					int machineId = mi.Key;
					MACHINE machine = mi.Value;
					sbTopology.Append(String.Format(ResourceLoaderStr.GetString("Topology_Machine_TemplateBegin"),
						machineId, machine.desc, machine.model_id));
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_DeviceMaps_TemplateBegin"));
					foreach(KeyValuePair<int, int> imdm in machine.device_maps)
					{
						int localDeviceNum = imdm.Key;
						// The value is the machine id itself, stored under local device number 1
						// by FillUpCfg31Structs.
						int modbusMachineID = imdm.Value;
						sbTopology.Append(String.Format(
							ResourceLoaderStr.GetString("Topology_DeviceMap_Template"),
							localDeviceNum, modbusMachineID));
					}
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_DeviceMaps_TemplateEnd"));
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_Machine_TemplateEnd"));
				}
				sbTopology.Append(ResourceLoaderStr.GetString("Topology_Machines_TemplateEnd"));
				sbTopology.Append(String.Format(ResourceLoaderStr.GetString("Topology_View_TemplateBegin"),
					shop.shop_view.screen_area_in_pixels, shop.shop_view.is_shop_view_used,
					shop.shop_view.is_shop_custom_view_used));

				if (shop.shop_view.machine_view_rows != null)
				{
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_MachineViewArray_TemplateBegin"));
					foreach(KeyValuePair<int, CfgStructs31.MACHINE_VIEW_ROW> imvr in shop.shop_view.machine_view_rows)
					{
						int rowNum = imvr.Key;
						CfgStructs31.MACHINE_VIEW_ROW mvr = imvr.Value;
						sbTopology.Append(String.Format(
							ResourceLoaderStr.GetString("Topology_MachineViewRow_TemplateBegin"),
							rowNum, mvr.align, mvr.spacing));
						foreach (int m in mvr.machines)
						{
							sbTopology.Append(String.Format(
								ResourceLoaderStr.GetString("Topology_MachineViewRow_Template"),
								m));
						}
						sbTopology.Append(ResourceLoaderStr.GetString("Topology_MachineViewRow_TemplateEnd"));
					}
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_MachineViewArray_TemplateEnd"));
				}
				
				sbTopology.Append(ResourceLoaderStr.GetString("Topology_View_TemplateEnd"));

				// Read workhours
				if (shop.repairs_workhours != null)
				{
					// The three groups are written in a fixed order: maintenance, repair,
					// overhaul. Each group uses its own begin and end templates and the shared
					// Topology_Repair_Template for its entries.
					REPAIR_WORKHOURS maintWrkhrs = shop.repairs_workhours.maintenance_workhours;
					REPAIR_WORKHOURS wrkhrs = shop.repairs_workhours.repair_workhours;
					REPAIR_WORKHOURS ovrhlWrkhrs = shop.repairs_workhours.overhaul_workhours;

					sbTopology.Append(
						ResourceLoaderStr.GetString("Topology_Workhours_TemplateBegin"));
					
					sbTopology.Append(
						String.Format(ResourceLoaderStr.GetString(
							"Topology_MaintenanceWorkhours_TemplateBegin"),
							maintWrkhrs.name, maintWrkhrs.used)
						);
					foreach (KeyValuePair<int, int> ir in maintWrkhrs.repairs)
					{
						int machineID = ir.Key;
						int repairVal = ir.Value;
						sbTopology.Append(
							String.Format(
								ResourceLoaderStr.GetString("Topology_Repair_Template"),
								machineID, repairVal)
							);
					}
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_MaintenanceWorkhours_TemplateEnd"));

					sbTopology.Append(
						String.Format(ResourceLoaderStr.GetString(
							"Topology_RepairWorkhours_TemplateBegin"),
							wrkhrs.name, wrkhrs.used)
						);
					foreach (KeyValuePair<int, int> ir in wrkhrs.repairs)
					{
						int machineID = ir.Key;
						int repairVal = ir.Value;
						sbTopology.Append(
							String.Format(
								ResourceLoaderStr.GetString("Topology_Repair_Template"),
								machineID, repairVal)
							);
					}
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_RepairWorkhours_TemplateEnd"));

					sbTopology.Append(
						String.Format(ResourceLoaderStr.GetString(
							"Topology_OverhaulWorkhours_TemplateBegin"),
							ovrhlWrkhrs.name, ovrhlWrkhrs.used)
						);
					foreach (KeyValuePair<int, int> ir in ovrhlWrkhrs.repairs)
					{
						int machineID = ir.Key;
						int repairVal = ir.Value;
						sbTopology.Append(
							String.Format(
								ResourceLoaderStr.GetString("Topology_Repair_Template"),
								machineID, repairVal)
							);
					}
					sbTopology.Append(ResourceLoaderStr.GetString("Topology_OverhaulWorkhours_TemplateEnd"));

					sbTopology.Append(
						ResourceLoaderStr.GetString("Topology_Workhours_TemplateEnd"));
				}


				sbTopology.Append(ResourceLoaderStr.GetString("Topology_Shop_TemplateEnd"));
			}
			sbTopology.Append(ResourceLoaderStr.GetString("Topology_Shops_TemplateEnd"));
		}

		void WriteSystemInfo(StringBuilder sbTopology)
		{
			// The shop name and id are not part of system info here; WriteShops writes them with
			// the shop.
			CfgStructs31.SYSTEM_INFO si = m_Cfg31.topology.system_info;

			string systemInfoTemplate =
				ResourceLoaderStr.GetString("Topology_SystemInfoTemplate");
			string systemInfoText =
				String.Format(systemInfoTemplate,
					si.company_name, si.company_id, 
					si.plant_name, si.plant_id);
			sbTopology.Append(systemInfoText);
		}

		/// <summary>
		/// Writes one of the four parameter lists of a Modbus model, turning each param's short tag
		/// into its string tag form through the model's collection in m_Tags. The subNodeName
		/// element is required, and a missing one gives a NullReferenceException that fails the
		/// Modbus file. Params with an unknown tag produce a warning and are left out.
		/// </summary>
		void WriteModbusModelItem(StringBuilder sbModbus, int machineModelID, XmlNode modelNode, 
			string subNodeName, string templateID, List<string> warnings)
		{
			// ConvertModbusFile has already checked that m_Tags contains machineModelID before
			// calling this, so the indexer does not throw here.
			SortedDictionary<UInt16, Int64> ModelTags = m_Tags[machineModelID];

			// Model template names
			string templateBegin = String.Format("MB_Model_{0}_TemplateBegin", templateID);
			string templateEnd = String.Format("MB_Model_{0}_TemplateEnd", templateID);
			XmlNodeList params_list = modelNode.SelectNodes(subNodeName).Item(0).SelectNodes("param");

			sbModbus.Append(ResourceLoaderStr.GetString(templateBegin));
			for (int i = 0; i < params_list.Count; i++)
			{
				Int64 tagLongVal = 0;

				XmlNode paramNode = params_list.Item(i);
				int pointID = Convert.ToInt32(paramNode.Attributes["id"].Value);
				UInt16 tagShortVal = Convert.ToUInt16(paramNode.Attributes["tag"].Value);
				XmlAttribute valueAttr = paramNode.Attributes["value"];
				XmlAttribute outAttr = paramNode.Attributes["out"];
				// value and out are carried only for the ToSauD list, and become empty strings
				// when absent there. The other lists ignore them.
				string value = templateID == "ToSauD" && valueAttr != null ? valueAttr.Value : "";
				string outText = templateID == "ToSauD" && outAttr != null ? outAttr.Value : "";

				if (ModelTags.TryGetValue(tagShortVal, out tagLongVal))
				{
					if (templateID == "ToSauD")
					{
						sbModbus.Append(String.Format(ResourceLoaderStr.GetString("MB_Model_ToSauD_Item_Template"),
							pointID,
							TagConverter.IntTag2StrTag(tagLongVal),
							XmlEncode.Encode(value),
							XmlEncode.Encode(outText)));
					}
					else
					{
						sbModbus.Append(String.Format(ResourceLoaderStr.GetString("MB_Model_Sau_Item_Template"),
							pointID, TagConverter.IntTag2StrTag(tagLongVal)));
					}
				}
				else
				{
					// The warning names the source path built from subNodeName, the model id, the
					// param id and the text of the unresolved tag.
					string invalidTag = String.Format(ResourceLoaderStr.GetString("Common_InvalidTag"), tagShortVal);
					warnings.Add(String.Format(
						ResourceLoaderStr.GetString("Modbus_ModelsConvertError"),
						String.Format("mv01m_cfg_model_info/model/{0}", subNodeName), machineModelID, pointID, invalidTag));
				}
			}
			sbModbus.Append(ResourceLoaderStr.GetString(templateEnd));
		}

		/// <summary>
		/// Writes one Modbus table, copying its size attribute and listing each device with its
		/// machine id, the shop id and its encoded base address. Devices whose id is not a known
		/// machine produce a warning and are left out, while size stays as it was.
		/// </summary>
		void WriteModbusTableItem(StringBuilder sbModbus, XmlNode tablesNode,
			string subNodeName, string templateID, List<string> warnings)
		{
			string templateBegin = String.Format("MB_Table_{0}_TemplateBegin", templateID);
			string templateEnd = String.Format("MB_Table_{0}_TemplateEnd", templateID);
			XmlNode currentNode = tablesNode.SelectNodes(subNodeName).Item(0);
			XmlNodeList devices_list = currentNode.SelectNodes("device");
			sbModbus.Append(String.Format(ResourceLoaderStr.GetString(templateBegin),
				currentNode.Attributes["size"].Value));
			for (int i = 0; i < devices_list.Count; i++)
			{
				XmlNode deviceNode = devices_list.Item(i);
				int machineID = Convert.ToInt32(deviceNode.Attributes["id"].Value);
				string baseAddressText = deviceNode.Attributes["address"].Value;
				if (m_Machine2Models.ContainsKey(machineID))
				{
					sbModbus.Append(String.Format(
						ResourceLoaderStr.GetString("MB_Table_Item_Template"),
						machineID, m_ShopID, XmlEncode.Encode(baseAddressText)));
				}
				else
				{
					warnings.Add(String.Format(
						ResourceLoaderStr.GetString("Modbus_MachineNotFound"),
						String.Format("mv01m_cfg_model_info/model/{0}", subNodeName),
						machineID));
				}
			}
			sbModbus.Append(ResourceLoaderStr.GetString(templateEnd));
		}

		/// <summary>
		/// Writes the ToSAU or FromSAU parameter list of one OPC source. When the subNodeName
		/// element is absent nothing is written, not even the begin and end templates. Each Param's
		/// MachineId is resolved to a model through m_Machine2Models and its tag through that
		/// model's collection; a miss at either step adds a warning naming the OPC server and skips
		/// the parameter.
		/// </summary>
		void WriteSauCollectorParams(StringBuilder sbSauCollector, string opcServerGuidOrName, XmlNode paramsNode,
			string subNodeName, string templateID, List<string> warnings)
		{
			string templateBegin = String.Format("Sau_{0}_TemplateBegin", templateID);
			string templateEnd = String.Format("Sau_{0}_TemplateEnd", templateID);
			XmlNodeList params_list_rd = paramsNode.SelectNodes(subNodeName);
			if (params_list_rd.Count == 0)
			{
				return;
			}
			// Only the first subNodeName element is read; any further ones are ignored.
			XmlNodeList params_list = params_list_rd.Item(0).SelectNodes(@"Param");
			sbSauCollector.Append(ResourceLoaderStr.GetString(templateBegin));
			for (int i = 0; i < params_list.Count; i++)
			{
				XmlNode paramNode = params_list.Item(i);
				int machineID = Convert.ToInt32(paramNode.Attributes[@"MachineId"].Value);
				UInt16 tagShortVal = Convert.ToUInt16(paramNode.Attributes[@"Tag"].Value);
				string paramName = paramNode.Attributes[@"Name"].Value;
				Int64 tagLongVal = 0;
				int modelID = 0;
				SortedDictionary<UInt16, Int64> currentTags = null;
				if (!m_Machine2Models.TryGetValue(machineID, out modelID))
				{
					String msg = String.Format(
						ResourceLoaderStr.GetString("Sau_MachineNotFound"),
						opcServerGuidOrName, machineID);
					warnings.Add(msg);
				}
				else
				{
					currentTags = m_Tags[modelID];
					if (currentTags.TryGetValue(tagShortVal, out tagLongVal))
					{
						sbSauCollector.Append(String.Format(
							ResourceLoaderStr.GetString("Sau_Param_Template"),
							machineID, m_ShopID, XmlEncode.Encode(TagConverter.IntTag2StrTag(tagLongVal)),
							XmlEncode.Encode(paramName)));
					}
					else
					{
						string invalidTag = String.Format(
							ResourceLoaderStr.GetString("Common_InvalidTag"), tagShortVal);

						warnings.Add(String.Format(
							ResourceLoaderStr.GetString("Sau_ParamConvertError"),
						opcServerGuidOrName, machineID, invalidTag));
					}
				}
			}
			sbSauCollector.Append(ResourceLoaderStr.GetString(templateEnd));
		}
		#endregion

		#region Converting methods

		/// <summary>
		/// Convert sdko2_config.xml (SdkoSystemConfiguration.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		/// <param name="scadaCultureInfo">Language of the system</param>
		/// <returns>Success or unsuccess</returns>
		bool ConvertSysCfgFile(ConvertedFile convertedFile, CultureInfo scadaCultureInfo)
		{
			// bRes stays false unless every step succeeds, including both schema checks and the
			// save. ConvertFiles converts no other file when this returns false.
			bool bRes = false;
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while the file
				// loads.
				xmldoc.XmlResolver = null;
				xmldoc.Load(convertedFile.SrcFileName);
				// The source must pass the embedded v.30 schema before any Read method runs, so
				// the readers can rely on the structure the schema enforces. Only the first error
				// message goes into the exception.
				if (!ValidateBySchema(xmldoc, "sdko2_config_30"))
				{
					convertedFile.FileConversionResult = FileConversionResult.Failed;
					convertedFile.Exception = new Exception(ResourceLoaderStr.GetString("Cfg_ValidateBySchema30Error")
								+ ": \"" + m_SchemaValidationMessages[0] + "\".");
					return false;
				}

				// Read XML-cfg
				XmlNode configNode = xmldoc.DocumentElement;
				XmlNode versionNode = configNode.SelectNodes("version_info").Item(0);
				XmlNode handbooksNode = configNode.SelectNodes("handbooks").Item(0);
				XmlNode deviceTypesNode = configNode.SelectNodes("device_type_info").Item(0);

				XmlNode viewsNode = configNode.SelectNodes("views").Item(0);

				XmlNode modelsNode = configNode.SelectNodes("models").Item(0);

				XmlNode topologyNode = configNode.SelectNodes("topology").Item(0);

				// repairs_workhours is kept as a node list so that its absence shows as Count 0.
				// The other sections are taken with Item(0) and must exist.
				XmlNodeList repairsWorkhoursNodes = configNode.SelectNodes("repairs_workhours");

				//read version
				m_Cfg30.version_info.number = XmlEncode.Encode(versionNode.Attributes["number"].Value);

				// read handbooks
				ReadHandBook(handbooksNode, "unit_type_info", "unit_type", m_Cfg30.handbooks.unit_type_info);
				ReadHandBook(handbooksNode, "unit_type_direction_info", "direction", m_Cfg30.handbooks.unit_type_direction_info);
				ReadHandBook(handbooksNode, "output_type_info", "output_type", m_Cfg30.handbooks.output_type_info);
				ReadRegionTypes(handbooksNode);
				ReadAssetStates(handbooksNode);
				ReadHandBook(handbooksNode, "asset_regime_info", "regime", m_Cfg30.handbooks.asset_regime_info);
				ReadSdkoStates(handbooksNode);
				ReadParameterStates(handbooksNode);
				ReadRegionStates(handbooksNode);
				ReadHandBook(handbooksNode, "asset_recomendation_info", "recomendation", m_Cfg30.handbooks.asset_recommendation_info);
				ReadHandBook(handbooksNode, "sdko_recommendation_info", "recommendation", m_Cfg30.handbooks.sdko_recommendation_info);
				ReadHandBook(handbooksNode, "node_diagnosis_info", "diagnosis", m_Cfg30.handbooks.node_diagnosis_info);
				
				// read device types
				ReadDeviceTypes(deviceTypesNode);

				// read views
				ReadShopView(viewsNode);
				ReadVibroParameterViews(viewsNode);

				// read models (node, device, default_sau_settings)
				ReadNodeModelsInfo(modelsNode);
				ReadDeviceCfgModelInfo(modelsNode);
				ReadDefaultSauSettings(modelsNode);

				// read topology 
				m_Cfg30.topology.SystemCycle_ms = Convert.ToInt32(topologyNode.Attributes["SystemCycle_ms"].Value);
				m_Cfg30.topology.TimeSync_min = Convert.ToInt32(topologyNode.Attributes["TimeSync_min"].Value);
				ReadProfibusMaster(topologyNode);
				ReadComPortArrayInfo(topologyNode);
				// ReadSystemInfo sets m_ShopID here, before FillUpCfg31Structs and the writers use
				// it.
				ReadSystemInfo(topologyNode);

				// read repairs_workhours (optional section)
				if (repairsWorkhoursNodes.Count > 0)
				{	
					XmlNode repairsWorkhoursNode = repairsWorkhoursNodes.Item(0);
					m_Cfg30.repairs_workhours = new REPAIRS_WORKHOURS();
					ReadRepairsWorkhours(repairsWorkhoursNode, "maintenance_workhours",
						m_Cfg30.repairs_workhours.maintenance_workhours);
					ReadRepairsWorkhours(repairsWorkhoursNode, "repair_workhours",
						m_Cfg30.repairs_workhours.repair_workhours);
					ReadRepairsWorkhours(repairsWorkhoursNode, "overhaul_workhours",
						m_Cfg30.repairs_workhours.overhaul_workhours);
				}

				// Runs only after every read above, because it combines devices, node models,
				// views and handbooks. It also fills m_Machine2Models, m_Tags and
				// m_NodeModel2ElementModel for the other converters.
				FillUpCfg31Structs(convertedFile);

				// Make new XML-Cfg file for v.31

				// Prepare strings
				StringBuilder sbRoot = new StringBuilder();
				StringBuilder sbVersion = new StringBuilder();
				StringBuilder sbHandbooks = new StringBuilder();
				StringBuilder sbModels = new StringBuilder();
				StringBuilder sbTopology = new StringBuilder();

				// Read templates whichever are needed to form the new 
				// xml-configuration
				sbRoot.Append(ResourceLoaderStr.GetString("Root_TemplateBegin"));
				// Each section is built in its own builder and joined into sbRoot in a fixed
				// order: version, handbooks, models, topology.
				sbVersion.Append(ResourceLoaderStr.GetString("Version_Template"));
				sbHandbooks.Append(ResourceLoaderStr.GetString("Handbook_TemplateBegin"));

				// Output handbooks
				WriteHandBook(sbHandbooks, m_Cfg30.handbooks.unit_type_info, "UnitType");
				// The handbook ids passed here select resource templates; for example, "ValueType"
				// is used for output types and "ElementDiag" for node diagnoses.
				WriteHandBook(sbHandbooks, m_Cfg30.handbooks.unit_type_direction_info, "Direction");
				WriteHandBook(sbHandbooks, m_Cfg30.handbooks.output_type_info, "ValueType");
				WriteRegionTypes(sbHandbooks);

				WriteAssetStates(sbHandbooks, scadaCultureInfo);
				WriteAssetRegimes(sbHandbooks, scadaCultureInfo);
				WriteHandBook(sbHandbooks, m_Cfg30.handbooks.node_diagnosis_info, "ElementDiag");
				WriteSdkoStates(sbHandbooks, scadaCultureInfo);
				WriteParameterStates(sbHandbooks);
				WriteRegionStates(sbHandbooks);
				WriteHandBook(sbHandbooks, m_Cfg30.handbooks.asset_recommendation_info, "AssetRecom");
				WriteHandBook(sbHandbooks, m_Cfg30.handbooks.sdko_recommendation_info, "SdkoRecom");
				WriteDeviceTypes(sbHandbooks);
				// The handbook order written here is the order of the elements in the output file.
				MakeBooleanHandbook(sbHandbooks);

				sbHandbooks.Append(ResourceLoaderStr.GetString("Handbook_TemplateEnd"));

				// Models
				WriteModels(sbModels);

				// Topology
				sbTopology.Append(String.Format(ResourceLoaderStr.GetString("Topology_TemplateBegin"),
					m_Cfg30.topology.SystemCycle_ms, m_Cfg30.topology.TimeSync_min));
				
				// ProfibusMaster
				WriteProfibusMaster(sbTopology);
				// ComPorts with devices
				WriteCommPortsTopology(sbTopology);
				// Shop information, machines, views, repairs
				WriteShops(sbTopology);
				// SystemInfo
				WriteSystemInfo(sbTopology);
				sbTopology.Append(ResourceLoaderStr.GetString("Topology_TemplateEnd"));

				// Fill root template
				sbRoot.Append(sbVersion.ToString());
				sbRoot.Append(sbHandbooks.ToString());
				sbRoot.Append(sbModels.ToString());
				sbRoot.Append(sbTopology.ToString());
				sbRoot.Append(ResourceLoaderStr.GetString("Root_TemplateEnd"));

				// Create XML-cfg file for v.31
				XmlDocument newXMLCfg31File = new XmlDocument();
				// LoadXml parses the assembled text again, so a template or value that breaks XML
				// throws XmlException here and the file is reported as failed.
				newXMLCfg31File.LoadXml(sbRoot.ToString());

				// The result must pass the v.31 schema before it is saved; on failure nothing is
				// written to DstFileName.
				if (!ValidateBySchema(newXMLCfg31File, "sdko2_config_31"))
				{
					convertedFile.FileConversionResult = FileConversionResult.Failed;
					convertedFile.Exception = new Exception(ResourceLoaderStr.GetString("Cfg_ValidateBySchema31Error")
								+ ": \"" + m_SchemaValidationMessages[0] + "\".");
					return false;

				}

				// Save writes the parsed document, not the raw builder text.
				newXMLCfg31File.Save(convertedFile.DstFileName);

				// set to the succesful conversion state
				convertedFile.FileConversionResult = FileConversionResult.Converted;

				bRes = true;
			} 
			catch (XmlException xmle)
			{
				// Only XML and null-reference errors become a failed result here. Other
				// exceptions, such as KeyNotFoundException from lookups in FillUpCfg31Structs,
				// leave this method.
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
			
			return bRes;
		}

		/// <summary>
		/// Convert svid2_inspection.xml (SdkoInpsectionConfiguration.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		void ConvertInspectionFile(ConvertedFile convertedFile)
		{
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(convertedFile.SrcFileName);

				StringBuilder sbInsp = new StringBuilder();

				// Check this is the SdkoCfg2.0 format
				XmlNode insp = xmldoc.DocumentElement.SelectNodes("InspByEvents").Item(0);

				// SdkoCfg2.1
				if (insp != null)
				{
					// When InspByEvents exists its content is rebuilt. The common period is
					// copied, criteria pass through CriteriaConverter, and machine links are
					// generated again with the shop id.
					XmlNode commonSettauNode = insp.SelectNodes("CommonSettings").Item(0);
					sbInsp.Append(String.Format(ResourceLoaderStr.GetString("InspByEvents_CommonSettings_Template"),
						Convert.ToInt32(commonSettauNode.Attributes["Period_s"].Value)));

					// CriteriaConverter receives the v.31 tree, the machine-to-model map and the
					// tag collections built while converting the system file, so that conversion
					// must already have run.
					CriteriaConverter critConverter = new CriteriaConverter(m_Cfg31, m_Machine2Models, m_Tags);

					// Read criteria
					List<int> critIDList = new List<int>();
					XmlNode critsNode = insp.SelectNodes("Criteria").Item(0);
					XmlNodeList crisList = critsNode.SelectNodes("Criterion");
					
					XmlNode devicesNode = insp.SelectNodes("Devices").Item(0);
					XmlNodeList devicesList = devicesNode.SelectNodes("Device");

					foreach (XmlNode cri in crisList)
					{						
						int critID = Convert.ToInt32(cri.Attributes["ID"].Value);
						string critName = cri.Attributes["Name"].Value;
						string critExpression = cri.Attributes["Expression"].Value;
						// critIDList keeps every declared criterion id, so the machine links below
						// can be checked against it.
						critIDList.Add(critID);
						critConverter.AddCriterionToConvert(critID, critName, critExpression);
					}

					// Read machines & criteria links
					// Read all machines
					foreach (XmlNode machin in devicesList)
					{
						int machineID = Convert.ToInt32(machin.Attributes["ID"].Value);
						// Devices that are not machines from the system file get a warning and
						// none of their criterion links.
						if (!m_Machine2Models.ContainsKey(machineID))
						{
							string deviceWarning = String.Format(
								ResourceLoaderStr.GetString("Insp_MachineNotFound"), machineID);
								convertedFile.Warnings.Add(deviceWarning);
							continue;
						}
						XmlNodeList critList = machin.SelectNodes("Criterion");
						CriteriaLinks critLinks = new CriteriaLinks();
						// The links collection is registered with the converter for this machine
						// and is filled in the loop below.
						critConverter.AddCriterionToConvertLink(machineID, critLinks);

						// Read all criteria in the currnet machine
						foreach (XmlNode critNode in critList)
						{							
							int critID = Convert.ToInt32(critNode.Attributes["ID"].Value);
							string critPeriod = critNode.Attributes["Period"].Value;
							// Links to criteria not declared under Criteria are dropped with a
							// warning, and a repeated criterion id keeps the last period.
							if (critIDList.IndexOf(critID) == -1)
							{
								string warn = String.Format(
									ResourceLoaderStr.GetString("Insp_CriterionNotFound"),
									critID, machineID);
								convertedFile.Warnings.Add(warn);
								continue;
							}
							critLinks[critID] = critPeriod;
						}
					}

					// Convert criteria
					List<string> convertWarnings = new List<string>();
					// Converter warnings are gathered in a separate list and then appended to the
					// file's warnings.
					critConverter.ConvertCriteria(convertWarnings);
					convertedFile.Warnings.AddRange(convertWarnings);

					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Criteria_TemplateBegin"));
					foreach (KeyValuePair<int, Criterion> actualCriterionsKp in critConverter.GetConvertedCriteria())
					{
						sbInsp.Append(
							String.Format(ResourceLoaderStr.GetString("InspByEvents_Criterion_Template"),
							actualCriterionsKp.Key,
							XmlEncode.Encode(actualCriterionsKp.Value.Name),
							XmlEncode.Encode(actualCriterionsKp.Value.Expression)));
					}
					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Criteria_TemplateEnd"));

					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Machines_TemplateBegin"));
					foreach (KeyValuePair<int, CriteriaLinks> actualInspParamKP in critConverter.GetConvertedCriteriaLinks())
					{
						sbInsp.Append(
							String.Format(ResourceLoaderStr.GetString("InspByEvents_Machine_TemplateBegin"),
							m_ShopID, actualInspParamKP.Key));
						foreach(KeyValuePair<int, string> inner_critList in actualInspParamKP.Value)
						{
							sbInsp.Append(
								String.Format(ResourceLoaderStr.GetString("InspByEvents_MachineCriterion_Template"),
								inner_critList.Key,
								XmlEncode.Encode(inner_critList.Value)));
						}
						sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Machine_TemplateEnd"));
					}
					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Machines_TemplateEnd"));

					// Setting InnerXml replaces all children of InspByEvents with the rebuilt
					// text, and throws XmlException if that text is not well-formed.
					insp.InnerXml = sbInsp.ToString();
				}
				else // Before SdkoCfg2.1
				{
					// Without InspByEvents, the existing root content is kept and a fresh
					// InspByEvents block is appended after it. That block has empty criteria and
					// machine lists and passes 5 to the common settings template, where the other
					// branch passes Period_s.
					sbInsp.Append(xmldoc.DocumentElement.InnerXml);
					sbInsp.Append(
						String.Format(ResourceLoaderStr.GetString("InspByEvents_Root_TemplateBegin"), "true"));

					sbInsp.Append(String.Format(ResourceLoaderStr.GetString("InspByEvents_CommonSettings_Template"),
						5));
					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Criteria_TemplateBegin"));
					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Criteria_TemplateEnd"));

					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Machines_TemplateBegin"));
					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Machines_TemplateEnd"));

					sbInsp.Append(ResourceLoaderStr.GetString("InspByEvents_Root_TemplateEnd"));
					xmldoc.DocumentElement.InnerXml = sbInsp.ToString();
				}

				// Do manually XML-conversion
				{
					// The replacement runs over the whole root content, but the count argument
					// limits it to the first two matches, so later occurrences stay unchanged.
					Regex rgx = new Regex("Attemptes");
					xmldoc.DocumentElement.InnerXml = rgx.Replace(xmldoc.DocumentElement.InnerXml, "Attempts", 2);
					xmldoc.Save(convertedFile.DstFileName);

					convertedFile.FileConversionResult = FileConversionResult.Converted;
				}
			} 
			catch (XmlException xmle)
			{
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
		}

		/// <summary>
		/// Convert sdko2_fcalculator.xml (SdkoFormulaConfiguration.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		void ConvertFCalculatorFile(ConvertedFile convertedFile)
		{
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(convertedFile.SrcFileName);

				XmlNode formulas = xmldoc.DocumentElement;

				// Each Formulas element is one model's block. The root's used and CycleTime_ms
				// attributes are copied as they are into the root template.
				XmlNodeList listModelId = formulas.SelectNodes("Formulas");
				StringBuilder sbFormulas = new StringBuilder();
				sbFormulas.Append(String.Format(ResourceLoaderStr.GetString("FCalc_Root_TemplateBegin"),
					formulas.Attributes["used"].Value, formulas.Attributes["CycleTime_ms"].Value));
				sbFormulas.Append(ResourceLoaderStr.GetString("FCalc_Version_Template"));

				/* 
					First try to get the Order values that already exist in the XML > 
					select the highest number as they later will be used to generate new Orders 
					for the new formulas that don't have it. The probability is quite high that
					now all FCalc XMLs issued after removing the Order attribute, but taking into account 
					that some of the XMLs might be converted using the 2.0.1 SdkoOrderFormulaConverter > correct 
					Order attributes could be saved. 
					The same process is applied to each SVID2 configuration XML.
				*/
								
				// Look over all formulas
				int nCritFormulaOrderAttr = 0, nCritFormulaCnt = 0, nCritFormulasWithOrderCnt = 0;

				// First pass over every formula: it finds the largest existing Order and counts
				// how many formulas have one.
				for (int i = 0; i < listModelId.Count; ++i)
				{
					XmlNode model =
						listModelId.Item(i);
					XmlNodeList formulalist =
						model.SelectNodes("Formula");
					for (int j = 0; j < formulalist.Count; ++j)
					{
						XmlNode formula = formulalist.Item(j);
						XmlAttribute orderAttr = formula.Attributes["Order"];
						if (orderAttr != null)
						{
							int nOrder = Convert.ToInt32(orderAttr.Value);
							nCritFormulaOrderAttr = Math.Max(nOrder, nCritFormulaOrderAttr);
							++nCritFormulasWithOrderCnt;
						} // !=null

						++nCritFormulaCnt;
					} // for (int j = 0; j < formulalist.Count; ++j)
				} //for (int i = 0; i < listModelId.Count; ++i)

				// If any formula lacks Order, a warning names the first number that will be
				// generated. With orders 3 and 7 and two formulas without one, the warning gives 8
				// and those two formulas get 8 and 9. With no Order anywhere, numbering starts at
				// 1.
				if (nCritFormulasWithOrderCnt < nCritFormulaCnt)
				{
					string sOrderWarn = String.Format(
						ResourceLoaderStr.GetString("FCalc_OrderNotFound"),
						nCritFormulaOrderAttr + 1);

					convertedFile.Warnings.Add(sOrderWarn);
				}

				// Calculates the highest number + 1 that will be later used to generate the Order
				int nCritFormulaOrder = nCritFormulaOrderAttr + 1;

				// Now convert the formulas
				Dictionary<int, FormulaTextConverter> formulasConvertationInfo =
					new Dictionary<int,FormulaTextConverter>();
				for (int i = 0; i < listModelId.Count; ++i)
				{
					XmlNode model = listModelId.Item(i);
					XmlNodeList formulalist = model.SelectNodes("Formula");
					// The block's modelId is looked up in m_Machine2Models. On a miss a warning is
					// added and the whole Formulas block is left out of the output.
					int mdlId = Convert.ToInt32(model.Attributes["modelId"].Value);
					// Get machine ID
					int machineID = 0;
					if(!m_Machine2Models.TryGetValue(mdlId, out machineID))
					{
						string machineWarn = String.Format(
							ResourceLoaderStr.GetString("FCalc_MachineNotFound"),
							mdlId);
						convertedFile.Warnings.Add(machineWarn);
						continue;
					}

					SortedDictionary<UInt16, Int64> tagsForModel = null;
					FormulaTextConverter fTextCvt = null;
					tagsForModel = m_Tags[machineID];

					// One FormulaTextConverter is kept per looked-up value and reused for later
					// blocks that give the same value.
					if (!formulasConvertationInfo.TryGetValue(machineID, out fTextCvt))
					{
						fTextCvt = new FormulaTextConverter(tagsForModel);
						formulasConvertationInfo[machineID] = fTextCvt;
					}

					/* watch for Formulas in Model1 */
					sbFormulas.Append(String.Format(ResourceLoaderStr.GetString("FCalc_Formulas_TemplateBegin"),
						mdlId,
						m_ShopID));
					for (int j = 0; j < formulalist.Count; ++j)
					{
						XmlNode formula = formulalist.Item(j);
						//"Order" could be absent
						int nOrder = 0;
						XmlAttribute orderAttr = formula.Attributes["Order"];
						if (orderAttr != null)
						{
							nOrder = Convert.ToInt32(orderAttr.Value);
						}
						else
						{
							// Generated numbers continue across all blocks, so no two generated
							// Orders repeat within the file.
							nOrder = nCritFormulaOrder++;
						}
						string firstTag = formula.Attributes["Result"].Value;
						string text = formula.InnerText;

						// The Result attribute's first character is dropped and the rest is parsed
						// as a short tag id, so "X12" gives 12. A non-numeric remainder throws
						// FormatException, which is not caught here.
						UInt16 firstTagShort = Convert.ToUInt16(
							firstTag.Substring(1, firstTag.Length - 1));
						// A resolved result is written in string tag form. An unresolved one adds
						// a warning and is written through the FCalc_InvalidText template wrapped
						// around the original attribute text.
						Int64 firstTagLong = 0;
						String conversion = null;
						// If result can be converted
						if (tagsForModel.TryGetValue(firstTagShort, out firstTagLong))
						{
							conversion = TagConverter.IntTag2StrTag(firstTagLong);
						}
						// Result cann't be converted
						else
						{
							String rsltTag =
								String.Format(ResourceLoaderStr.GetString("Common_InvalidTag"),
								firstTagShort);
							string rsltWarn =
								String.Format(ResourceLoaderStr.GetString("FCalc_ResultConvertError"),
								mdlId, nOrder, rsltTag);
							convertedFile.Warnings.Add(rsltWarn);
							conversion = String.Format(
								ResourceLoaderStr.GetString("FCalc_InvalidText"), firstTag);
						}
						
						List<string> infoWarnings = new List<string>();
						// The converter translates the formula text itself and adds its own
						// warnings to infoWarnings.
						string fcRes = fTextCvt.Convert(mdlId, nOrder, text, infoWarnings);
						convertedFile.Warnings.AddRange(infoWarnings);
						sbFormulas.Append(String.Format(ResourceLoaderStr.GetString("FCalc_Formula_Template"),
							nOrder,
							XmlEncode.Encode(conversion),
							XmlEncode.Encode(fcRes)));
					} // ++j
					sbFormulas.Append(ResourceLoaderStr.GetString("FCalc_Formulas_TemplateEnd"));
				} // for (int i = 0; i < listModelId.Count; ++i)
				sbFormulas.Append(ResourceLoaderStr.GetString("FCalc_Root_TemplateEnd"));

				//Save file!
				XmlDocument fcDoc = new XmlDocument();
				// The assembled text is parsed again before saving, so malformed output fails the
				// file with XmlException.
				fcDoc.LoadXml(sbFormulas.ToString());
				fcDoc.Save(convertedFile.DstFileName);

				convertedFile.FileConversionResult = FileConversionResult.Converted;
			} 
			catch (XmlException xmle)
			{
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
		}

		/// <summary>
		/// Convert sdko2_saucollector.xml (SdkoSAUCiConfiguration.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		void ConvertSauCollectorFile(ConvertedFile convertedFile)
		{
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(convertedFile.SrcFileName);

				XmlNode root = xmldoc.DocumentElement;
				XmlNode verInfo = root.SelectNodes("version_info").Item(0);

				// OPC_Driver and MODBUS_Driver are both required. A missing one causes a
				// NullReferenceException that fails the file.
				XmlNode opcDriver = root.SelectNodes("OPC_Driver").Item(0);
				XmlNode modbusDriver = root.SelectNodes("MODBUS_Driver").Item(0);

				StringBuilder sbSauCol = new StringBuilder();
				// Make fill root values in the template
				sbSauCol.Append(
					String.Format(ResourceLoaderStr.GetString("Sau_Root_TemplateBegin"),
					root.Attributes["used"].Value,
					XmlEncode.Encode(root.Attributes["SAU_Driver"].Value)));
				sbSauCol.Append(ResourceLoaderStr.GetString("Sau_Version_Template"));

				//Process OPC_Driver
				// Gets GUIS, OpcServerNames, Computers, Parameters
				XmlNode sourcesList = opcDriver.SelectNodes("SourcesConfiguration").Item(0);
				XmlNodeList sourceNodes = sourcesList.SelectNodes("Source");
				// The OPC driver's cycle time must parse as an integer, and its version number is
				// copied as encoded text.
				int cycleTime = Convert.ToInt32(opcDriver.Attributes["CycleTime_ms"].Value);
				string verNum = opcDriver.SelectNodes("version_info").Item(0).Attributes["number"].Value;

				// Fill up OPC_Drivers section in the template
				sbSauCol.Append(
					String.Format(ResourceLoaderStr.GetString("Sau_OPCDriver_TemplateBegin"),
					cycleTime, XmlEncode.Encode(verNum)));
				sbSauCol.Append(ResourceLoaderStr.GetString("Sau_SourcesCfg_TemplateBegin"));
				for (int i = 0; i < sourceNodes.Count; ++i)
				{
					XmlNode source = sourceNodes.Item(i);
					XmlAttribute opcServerGUIDAttr =
						source.Attributes["OpcServerGUID"];
					XmlAttribute opcServerNameAttr =
						source.Attributes["OpcServerName"];
					XmlNode computers =
						source.SelectNodes("Computers").Item(0);
					XmlNode sauParameters =
						source.SelectNodes("Parameters").Item(0);

					// OpcServerGUID wins when both attributes exist, and the chosen value also
					// labels warnings from WriteSauCollectorParams. If neither exists, reading the
					// name throws NullReferenceException and the file fails.
					string opcServerGUIDorOpcServerName = null;
					// Differences between guids and names
					if (opcServerGUIDAttr != null)
					{
						opcServerGUIDorOpcServerName = opcServerGUIDAttr.Value;
						sbSauCol.Append(String.Format(
							ResourceLoaderStr.GetString("Sau_SourceGuid_TemplateBegin"),
							XmlEncode.Encode(opcServerGUIDorOpcServerName)));
					}
					else
					{
						opcServerGUIDorOpcServerName = opcServerNameAttr.Value;
						sbSauCol.Append( String.Format(
							ResourceLoaderStr.GetString("Sau_SourceName_TemplateBegin"),
							XmlEncode.Encode(opcServerGUIDorOpcServerName)));
					}

					//Adds templates to the file 
					sbSauCol.Append(
						ResourceLoaderStr.GetString("Sau_Computers_Comment_Template"));
					// The Computers element is copied unchanged with OuterXml and must exist.
					sbSauCol.Append(computers.OuterXml);
					sbSauCol.Append(
						ResourceLoaderStr.GetString("Sau_Parameters_TemplateBegin"));

					// Read and fill ToSAU parameters
					WriteSauCollectorParams(sbSauCol, opcServerGUIDorOpcServerName,
						sauParameters, "ToSAU", "ToSauParams", convertedFile.Warnings);
					// Read and fill FromSAU parameters
					WriteSauCollectorParams(sbSauCol, opcServerGUIDorOpcServerName,
						sauParameters, "FromSAU", "FromSauParams", convertedFile.Warnings);

					sbSauCol.Append(
						ResourceLoaderStr.GetString("Sau_Parameters_TemplateEnd"));
					sbSauCol.Append(ResourceLoaderStr.GetString("Sau_Source_TemplateEnd"));
				} // for (int i = 0; i < sourceNodes.Count; ++i)
				sbSauCol.Append(ResourceLoaderStr.GetString("Sau_SourcesCfg_TemplateEnd"));
				sbSauCol.Append(ResourceLoaderStr.GetString("Sau_OPCDriver_TemplateEnd"));

				// Process ModbusDriver
				sbSauCol.Append(String.Format(
					ResourceLoaderStr.GetString("Sau_ModbusDriver_Template"),
					XmlEncode.Encode(
					modbusDriver.SelectNodes("version_info").Item(0).Attributes["number"].Value)));

				// Root end
				sbSauCol.Append(ResourceLoaderStr.GetString("Sau_Root_TemplateEnd"));

				//Save file!
				XmlDocument scDocument = new XmlDocument();
				// Parsed again before saving, like the other outputs, so malformed template text
				// fails the file.
				scDocument.LoadXml(sbSauCol.ToString());
				scDocument.Save(convertedFile.DstFileName);

				convertedFile.FileConversionResult = FileConversionResult.Converted;
			}
			catch (XmlException xmle)
			{
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
		}

		/// <summary>
		/// Convert sdko2_modbus.xml (SdkoModbus.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		void ConvertModbusFile(ConvertedFile convertedFile)
		{
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(convertedFile.SrcFileName);

				XmlNode root = xmldoc.DocumentElement;

				// ModbusMaster is copied unchanged, while DataConfiguration supplies the model
				// lists and tables that are rebuilt.
				XmlNode modbusMaster = root.SelectNodes(@"ModbusMaster").Item(0);
				XmlNode dataConfiguration = root.SelectNodes(@"DataConfiguration").Item(0);

				StringBuilder sbModbus = new StringBuilder();
				// The four root attributes are required and copied as raw text into the root
				// template.
				sbModbus.Append(
					String.Format(ResourceLoaderStr.GetString("MB_Root_TemplateBegin"),
					root.Attributes["used"].Value,
					root.Attributes["default_value"].Value,
					root.Attributes["MinInteger"].Value,
					root.Attributes["MaxInteger"].Value));
				sbModbus.Append(ResourceLoaderStr.GetString("MB_Version_Template"));

				// ModbusMaster: version and settings
				// Fill in ModbusMaster template cut from the xml-file
				sbModbus.Append(
					ResourceLoaderStr.GetString("MB_ModbusMaster_Comment_Template"));
				sbModbus.Append(modbusMaster.OuterXml);

				// Start postpress DataConfiguration
				sbModbus.Append(
					ResourceLoaderStr.GetString("MB_DataCfg_TemplateBegin"));

				// Create mv01m_cfg_model_info
				XmlNodeList mv01m_list = dataConfiguration.SelectNodes(@"mv01m_cfg_model_info/model");

				sbModbus.Append(ResourceLoaderStr.GetString("MB_MV01Models_TemplateBegin"));
				for (int i = 0; i < mv01m_list.Count; i++)
				{
					XmlNode model_N = mv01m_list.Item(i);
					int modelID = Convert.ToInt32(model_N.Attributes["id"].Value);

					// Models with no tag collection, meaning no machine used them in the system
					// file, get a warning and are left out together with all four of their lists.
					if (!m_Tags.ContainsKey(modelID))
					{
						convertedFile.Warnings.Add(String.Format(
							ResourceLoaderStr.GetString("Modbus_MachineModelNotFound"),
							"mv01m_cfg_model_info/model",
							modelID));
						continue;
					}

					sbModbus.Append(String.Format(ResourceLoaderStr.GetString("MB_MV01Model_TemplateBegin"), modelID));
					// Generate all sublist items
					WriteModbusModelItem(sbModbus, modelID, model_N, @"to_sau_analog", "ToSauA",
						convertedFile.Warnings);
					WriteModbusModelItem(sbModbus, modelID, model_N, @"to_sau_discrete", "ToSauD",
						convertedFile.Warnings);
					WriteModbusModelItem(sbModbus, modelID, model_N, @"from_sau_analog", "FromSauA",
						convertedFile.Warnings);
					WriteModbusModelItem(sbModbus, modelID, model_N, @"from_sau_discrete", "FromSauD",
						convertedFile.Warnings);
					sbModbus.Append(ResourceLoaderStr.GetString("MB_MV01Model_TemplateEnd"));
				}
				sbModbus.Append(ResourceLoaderStr.GetString("MB_MV01Models_TemplateEnd"));

				// Create tables
				XmlNode tables = dataConfiguration.SelectNodes(@"tables").Item(0);

				// Tables are written for the same four list kinds, and each table element must
				// exist.
				sbModbus.Append(ResourceLoaderStr.GetString("MB_Tables_TemplateBegin"));
				WriteModbusTableItem(sbModbus, tables, @"to_sau_analog", "ToSauA", convertedFile.Warnings);
				WriteModbusTableItem(sbModbus, tables, @"to_sau_discrete", "ToSauD", convertedFile.Warnings);
				WriteModbusTableItem(sbModbus, tables, @"from_sau_analog", "FromSauA", convertedFile.Warnings);
				WriteModbusTableItem(sbModbus, tables, @"from_sau_discrete", "FromSauD", convertedFile.Warnings);
				sbModbus.Append(ResourceLoaderStr.GetString("MB_Tables_TemplateEnd"));

				// Root end
				sbModbus.Append(ResourceLoaderStr.GetString("MB_DataCfg_TemplateEnd"));
				sbModbus.Append(ResourceLoaderStr.GetString("MB_Root_TemplateEnd"));

				//Save file!
				XmlDocument mdbsDocument = new XmlDocument();
				mdbsDocument.LoadXml(sbModbus.ToString());
				mdbsDocument.Save(convertedFile.DstFileName);

				convertedFile.FileConversionResult = FileConversionResult.Converted;
			}
			catch (XmlException xmle)
			{
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
		}

		/// <summary>
		/// Convert sdko2_facade.xml (WorkSettings.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		void ConvertFacadeFile(ConvertedFile convertedFile)
		{
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(convertedFile.SrcFileName);

				XmlNode root = xmldoc.DocumentElement;
				XmlNode appnode = 
					root.SelectNodes(@"system.runtime.remoting/application").Item(0);
				// The service and channel elements must exist under
				// system.runtime.remoting/application.
				XmlNode service = appnode.SelectNodes(@"service/wellknown").Item(0);
				XmlNode channels = appnode.SelectNodes(@"channels/channel").Item(0);
				
				// The service type is replaced inside the loaded document before appnode is
				// copied, so the copied OuterXml already carries the new value.
				service.Attributes["type"].Value =
					ResourceLoaderStr.GetString("Facade_WellKnownTypeValue_Template");
				// The channel port is kept in m_FacadeTcpPort for ConvertVCSFile. It stays 0 if
				// this file is absent or fails before this line.
				m_FacadeTcpPort = Convert.ToUInt32(channels.Attributes["port"].Value);

				// Make new document
				StringBuilder sbFacd = new StringBuilder();;
				// Root template
				sbFacd.Append(ResourceLoaderStr.GetString("Facade_Root_TemplateBegin"));
				sbFacd.Append(appnode.OuterXml);
				sbFacd.Append(ResourceLoaderStr.GetString("Facade_Root_TemplateEnd"));

				//Save file!
				XmlDocument fcdDocument = new XmlDocument();
				fcdDocument.LoadXml(sbFacd.ToString());
				fcdDocument.Save(convertedFile.DstFileName);

				convertedFile.FileConversionResult = FileConversionResult.Converted;
			}
			catch (XmlException xmle)
			{
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
		}

		/// <summary>
		/// Convert vcs_servers.xml (Vcs.xml) to v.31
		/// </summary>
		/// <param name="convertedFile">File to be converted with result conversion info</param>
		void ConvertVCSFile(ConvertedFile convertedFile)
		{
			try
			{
				// Open XML-cfg
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				// The source is loaded only so that a malformed file fails with XmlException; none
				// of its content goes into the output.
				xmldoc.Load(convertedFile.SrcFileName);

				// Make the new document
				string vcsText = String.Format(ResourceLoaderStr.GetString("VCS_Template"),
					m_Cfg31.topology.system_info.plant_name,
					m_Cfg31.topology.system_info.company_name,
					m_Cfg31.topology.shops[m_ShopID].desc, m_ShopID, m_FacadeTcpPort);
				// The output is built entirely from the system file's plant, company, shop
				// description and shop id, plus the facade port. That dependence is why
				// ConvertFiles sorts this file last.
				XmlDocument vcsDocument = new XmlDocument();
				vcsDocument.LoadXml(vcsText.ToString());
				vcsDocument.Save(convertedFile.DstFileName);

				convertedFile.FileConversionResult = FileConversionResult.Converted;
			}
			catch (XmlException xmle)
			{
				HandleException(xmle, convertedFile);
			}
			catch (NullReferenceException nre)
			{
				HandleException(nre, convertedFile);
			}
		}


		#endregion
		#region Public methods
		void ICfgConverter.GetSupportedFiles(out List<string> shortFileNames)
		{
			// Returns a new list, so callers cannot change m_SupportedFiles through it.
			shortFileNames = new List<string>();
			shortFileNames.AddRange(m_SupportedFiles);
		}

		void ICfgConverter.ConvertFiles(
			List<string> fileList, 
			string dstPath, 
			CultureInfo scadaCultureInfo,
			out Dictionary<string, IFileConversionInfo> result)
		{
			//  Set current culture to the provided working parameter culture 
			CultureInfo orgCulture = Thread.CurrentThread.CurrentCulture;
			// The UI culture is saved and restored in finally, even though only the current
			// culture is changed below.
			CultureInfo orgUICulture = Thread.CurrentThread.CurrentUICulture;

			// Override the decimal separator of the current culture
			CultureInfo _culture = new CultureInfo(orgCulture.Name);
			// A copy of the current culture with '.' as the decimal separator, so floats formatted
			// into the output templates use '.'. The finally block puts the original culture back
			// even when an exception escapes.
			_culture.NumberFormat.NumberDecimalSeparator = ".";
			Thread.CurrentThread.CurrentCulture = _culture;
 
			
			try
			{
				// If any error occurs during operation - stop and fail
				string sysCfgFile = "";
				ConvertedFile sysCfgConFile = null;

				//Lists to control converting files an writing messages
				List<ConvertedFile> convertedFiles = new List<ConvertedFile>();

				// Reset v.30 and v.31 structs to default
				m_Cfg30 = new SDKO2_CONFIG_30();
				// All state from a previous call is discarded here, before any file is read.
				m_Cfg31 = new SDKO2_CONFIG_31();

				// Reset shopID
				m_ShopID = 0;
				m_FacadeTcpPort = 0;

				m_Machine2Models.Clear();
				m_Tags.Clear();
				m_NodeModel2ElementModel.Clear();
				// Element model IDs restart at 1 on each call.
				m_ElementModelCounter = 0;

				// Process all files, set types and read supported Tags dictionary
				foreach (string srcFileName in fileList)
				{
					ConvertedFile cFile = null;

					string shortFileName = Path.GetFileName(srcFileName);
					string dstFileFullName = Path.Combine(dstPath, shortFileName);
					// Files are classified by short name only. Unsupported names become
					// NotSupported, supported but missing files become NotFound, and the rest
					// become NotProcessed with NeedToConvert true.
					bool fileSupported = IsFileSupported(shortFileName);
					bool fileExists = File.Exists(srcFileName);
					// The system file flag is computed even for a missing file, so a missing
					// system file is still picked as sysCfgConFile but has NeedToConvert false.
					bool sysCfgFileLoc = shortFileName.ToUpper() == CFG_FILE_NAME.ToUpper();

					// Create ConvertedFile for any file
					if (!fileSupported)
					{
						cFile = new ConvertedFile(srcFileName, dstFileFullName, false,
							sysCfgFileLoc, FileConversionResult.NotSupported);
					}
					else if (!fileExists)
					{
						cFile = new ConvertedFile(srcFileName, dstFileFullName, false,
							sysCfgFileLoc, FileConversionResult.NotFound);
					}
					else
					{
						cFile = new ConvertedFile(srcFileName, dstFileFullName, true,
							sysCfgFileLoc, FileConversionResult.NotProcessed);
					}

					// Do not forget to other files
					convertedFiles.Add(cFile);

					// Need to search SDKO2 configuration file
					if (!sysCfgFileLoc)
					{
						continue;
					}
					else if (sysCfgFile.Length == 0)
					{
						sysCfgFile = srcFileName;
						sysCfgConFile = cFile;
					}
					else
					{
						// A second file with the system file's short name, for example from
						// another folder, aborts the whole call with a COMException. The finally
						// block still restores the culture.
						throw new COMException(
							ResourceLoaderStr.GetString("Cfg_ManySysCfgFilesError"));
					}
				}

				// Make files readiness for convertion
				convertedFiles.Sort(
					delegate(ConvertedFile cf1, ConvertedFile cf2)
					{
						// The VCS file goes last, because it reads the port saved by the facade
						// conversion. All other files are ordered by CompareTo on their
						// upper-cased short names.
						string name1 = Path.GetFileName(cf1.SrcFileName).ToUpper();
						string name2 = Path.GetFileName(cf2.SrcFileName).ToUpper();

						// In last place must be VCS module
						if (name1 == VCS_FILE_NAME.ToUpper())
						{
							return 1;
						}
						if (name2 == VCS_FILE_NAME.ToUpper())
						{
							return -1;
						}

						return name1.CompareTo(name2);
					}
				);

				// Convert the system configuration file first
				bool allOK = false;
				if (sysCfgConFile != null && sysCfgConFile.NeedToConvert)
				{
					// The system file is converted before the loop, because every other converter
					// uses the machines, tags, shop id or tree it produces. If it failed or was
					// missing, the loop never runs and the other files keep their NotProcessed,
					// NotFound or NotSupported result in the report.
					allOK = ConvertSysCfgFile(sysCfgConFile, scadaCultureInfo);
				}

				// Nothing to do out of system configuration
				if (allOK)
				{
					// Start main converting loop
					foreach (ConvertedFile convertedFile in convertedFiles)
					{
						// Convert config files
						string shortFileName = Path.GetFileName(convertedFile.SrcFileName).ToUpper();
						// The system file itself passes through this chain without matching any
						// branch.
						bool fileNeedToConvert = convertedFile.NeedToConvert;

						if (shortFileName == INSP_FILE_NAME.ToUpper() &&
							fileNeedToConvert != false)
						{
							ConvertInspectionFile(convertedFile);
						}
						else if (shortFileName == FCALC_FILE_NAME.ToUpper() &&
							fileNeedToConvert != false)
						{
							ConvertFCalculatorFile(convertedFile);
						}
						else if (shortFileName == SAU_FILE_NAME.ToUpper() &&
							fileNeedToConvert != false)
						{
							ConvertSauCollectorFile(convertedFile);
						}
						else if (shortFileName == MODBUS_FILE_NAME.ToUpper() &&
							fileNeedToConvert != false)
						{
							ConvertModbusFile(convertedFile);
						}
						else if (shortFileName == FACADE_FILE_NAME.ToUpper() &&
							fileNeedToConvert != false)
						{
							ConvertFacadeFile(convertedFile);
						}
						else if (shortFileName == VCS_FILE_NAME.ToUpper())
						{
							// The facade file sorts before this one, so m_FacadeTcpPort is already
							// set whenever the facade file was converted.
							if (fileNeedToConvert)
							{
								ConvertVCSFile(convertedFile);
							}
						}
					}
				}

				// Make resulting file report
				result = new Dictionary<string,IFileConversionInfo>();
				// Every input file gets an entry keyed by its full source path, holding its
				// result, warnings and exception. The same path given twice yields one entry.
				foreach (ConvertedFile file in convertedFiles)
				{
					FileConversionInfo fci =
						new FileConversionInfo(file.FileConversionResult, file.Warnings, file.Exception);
					result[file.SrcFileName] = fci;
				}
			}
			finally
			{
				// set the culture back.
				Thread.CurrentThread.CurrentCulture = orgCulture;
				Thread.CurrentThread.CurrentUICulture = orgUICulture;
			}
		}
		#endregion
	}
}
