/*
 * Turns the process's command-line arguments into a TrendsViewerConfig. The prefix tables below go
 * to CommandLineParametersParser.Parse, which returns a dictionary keyed by those same prefix
 * strings. LoadCommandLineParameters then reads, checks and converts each entry. Missing or empty
 * values raise ArgumentException, and the numeric parses can raise FormatException or
 * OverflowException; Program.Main catches all three and shows the usage text.
 */
using System;
using System.Collections.Generic;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.TrendsViewer
{
	internal static class ParametersLoader
	{
		private const string SERVER_NAME_PARAMETER = "/Server:";
		private const string SERVER_PORT_PARAMETER = "/Port:";
		private const string SHOPID_PARAMETER = "/ShopID:";
		private const string MACHINENUM_PARAMETER = "/MachineNum:";
		private const string FAMILYID_PARAMETER = "/FamilyID:";
		private const string LANGUAGE_PARAMETER = "/Language:";
		private const string TREND_FILES_FOLDER_PARAMETER = "/TrendFilesFolder:";

		/// <summary>
		/// Defaults are kept as text because the parser is given string pairs; uint.Parse converts
		/// them along with user-supplied values.
		/// </summary>
		private const string MACHINENUM_DEFAULT_VALUE = "0";
		private const string LANGUAGE_DEFAULT_VALUE = LANGUAGE_RU;
		private const string LANGUAGE_RU = "ru";
		private const string LANGUAGE_EN = "en";

		/// <summary>
		/// The dictionary is indexed below by these exact strings, so a prefix and its lookup key
		/// must stay identical.
		/// </summary>
		private static readonly string[] s_CommandLineParameterNames =
			{
				SERVER_NAME_PARAMETER,
				SERVER_PORT_PARAMETER,
				SHOPID_PARAMETER,
				MACHINENUM_PARAMETER,
				FAMILYID_PARAMETER,
				LANGUAGE_PARAMETER,
				TREND_FILES_FOLDER_PARAMETER
			};

		/// <summary>
		/// The port is not required here because it is needed only for a non-local server, which is
		/// checked after parsing.
		/// </summary>
		private static readonly string[] s_RequiredParameterNames =
			{
				SERVER_NAME_PARAMETER,
				SHOPID_PARAMETER,
				TREND_FILES_FOLDER_PARAMETER
			};

		/// <summary>
		/// Each pair is a prefix and its default text; the family default is UInt32.MaxValue
		/// written as a decimal string.
		/// </summary>
		private static readonly KeyValuePair<string, string>[] s_OptionalParameterNames =
			{
				new KeyValuePair<string, string>(MACHINENUM_PARAMETER, MACHINENUM_DEFAULT_VALUE),
				new KeyValuePair<string, string>(FAMILYID_PARAMETER, UInt32.MaxValue.ToString()),
				new KeyValuePair<string, string>(LANGUAGE_PARAMETER, LANGUAGE_DEFAULT_VALUE)
			};


		public static TrendsViewerConfig LoadCommandLineParameters(IEnumerable<string> args)
		{
			Dictionary<string, string> parsedParametersValues = CommandLineParametersParser.Parse(args,
				s_CommandLineParameterNames, s_RequiredParameterNames, s_OptionalParameterNames);

			var trendsViewerConfig = new TrendsViewerConfig();

			trendsViewerConfig.ConnectionServerName = parsedParametersValues[SERVER_NAME_PARAMETER];
			if (string.IsNullOrEmpty(trendsViewerConfig.ConnectionServerName))
			{
				throw new ArgumentException(SERVER_NAME_PARAMETER);
			}
			string serverPort;
			// A port is read only for a remote host; for a local address ConnectionServerPort
			// keeps its default of 0.
			if (!SCADAController.IsLocalAddress(trendsViewerConfig.ConnectionServerName))
			{
				if (!parsedParametersValues.TryGetValue(SERVER_PORT_PARAMETER, out serverPort))
				{
					throw new ArgumentException(SERVER_PORT_PARAMETER);
				}
				// For example, "70000" exceeds 65535 and throws OverflowException, and "abc"
				// throws FormatException.
				ushort connectionServerPort = ushort.Parse(serverPort);
				trendsViewerConfig.ConnectionServerPort = connectionServerPort;
			}

			string tmp = parsedParametersValues[SHOPID_PARAMETER];
			// uint.Parse accepts 0 to 4294967295; text such as "-1" throws OverflowException.
			uint shopID = uint.Parse(tmp);
			trendsViewerConfig.ShopID = shopID;

			tmp = parsedParametersValues[MACHINENUM_PARAMETER];
			uint machineNum = uint.Parse(tmp);
			trendsViewerConfig.MachineNum = machineNum;

			tmp = parsedParametersValues[FAMILYID_PARAMETER];
			uint familyID = uint.Parse(tmp);
			trendsViewerConfig.FamilyID = familyID;

			trendsViewerConfig.TrendFilesFolder = parsedParametersValues[TREND_FILES_FOLDER_PARAMETER];
			if (string.IsNullOrEmpty(trendsViewerConfig.TrendFilesFolder))
			{
				throw new ArgumentException(TREND_FILES_FOLDER_PARAMETER);
			}

			// The language string is stored as given, without checking it against ru or en.
			trendsViewerConfig.Language = parsedParametersValues[LANGUAGE_PARAMETER];

			return trendsViewerConfig;
		}
	}
}
