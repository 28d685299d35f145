using System;
using System.Xml;

namespace Zenledor.ASTDReportsGen
{
	/// <summary>
	/// Класс помощник для работы с Xml документом
	/// </summary>
	static class XmlHelper
	{
		/// <summary>
		/// Get tag from node
		/// </summary>
		/// <param name="parentTag">Parent node</param>
		/// <param name="tagName">Tag name</param>
		/// <returns>XmlNode</returns>
		public static XmlNode GetTag(XmlNode parentTag, string tagName)
		{
			// tagName is an XPath expression relative to parentTag. Only the first match is
			// returned, and no match throws instead of returning null.
			XmlNode tag = parentTag.SelectSingleNode(tagName);
			if ( tag == null )
				throw GetExceptionTagNotFound(parentTag, tagName);
			return tag;
		}

		/// <summary>
		/// Get attribute from node
		/// </summary>
		/// <param name="parentTag">Parent node</param>
		/// <param name="attrName">Attribute name</param>
		/// <returns>XmlAttribute</returns>
		public static XmlAttribute GetAttr(XmlNode parentTag, string attrName)
		{
			XmlAttribute attr = parentTag.Attributes[attrName];
			if ( attr == null )
				throw GetExceptionAttrNotFound(parentTag, attrName);
			return attr;
		}

		public static Exception GetExceptionTagNotFound(XmlNode parentTag, string tagName)
		{
			// Only the immediate parent's name is shown, as in Settings\Report.
			string tagPath = String.Format("{0}\\{1}", parentTag.Name, tagName);
			ASTDReportsGenException exc = new ASTDReportsGenException(String.Format("{0} {1}", ResourceLoaderStr.GetString("ErrorReadDataFromXML"), String.Format(ResourceLoaderStr.GetString("TagNotFoundFmt"), tagPath)));
			return exc;
		}

		public static Exception GetExceptionAttrNotFound(XmlNode parentTag, string attrName)
		{
			string attrPath = String.Format("{0}\\{1}", parentTag.Name, attrName);
			ASTDReportsGenException exc = new ASTDReportsGenException(String.Format("{0} {1}", ResourceLoaderStr.GetString("ErrorReadDataFromXML"), String.Format(ResourceLoaderStr.GetString("AttrNotFoundFmt"), attrPath)));
			return exc;
		}

		public static Exception GetExceptionAttrInvalidValue(XmlAttribute attr)
		{
			ASTDReportsGenException exc = new ASTDReportsGenException(String.Format("{0} {1}", ResourceLoaderStr.GetString("ErrorReadDataFromXML"), String.Format(ResourceLoaderStr.GetString("AttrInvalidValueFmt"), attr.Name, attr.Value)));
			return exc;
		}

		public static Exception GetExceptionAttrInvalidValue(XmlAttribute attr, Exception ex)
		{
			// The inner exception's message is appended to the text, but the exception itself is
			// not attached.
			ASTDReportsGenException exc = new ASTDReportsGenException(String.Format("{0} {1} {2}", ResourceLoaderStr.GetString("ErrorReadDataFromXML"), String.Format(ResourceLoaderStr.GetString("AttrInvalidValueFmt"), attr.Name, attr.Value), ex.Message));
			return exc;
		}

		/// <summary>
		/// Return integer value stored in attribute
		/// </summary>
		/// <param name="attr">instance of XmlAttribute interface</param>
		/// <returns>integer</returns>
		public static Int32 GetValueAsInt32(XmlAttribute attr)
		{
			Int32 result;
			// Uses the current culture and allows surrounding whitespace and a sign. Anything
			// else, including overflow, throws.
			if ( Int32.TryParse(attr.Value, out result) )
				return result;
			throw GetExceptionAttrInvalidValue(attr);
		}

		/// <summary>
		/// Return integer value stored in attribute
		/// </summary>
		/// <param name="attr">instance of XmlAttribute interface</param>
		/// <returns>integer</returns>
		public static UInt32 GetValueAsUInt32(XmlAttribute attr)
		{
			UInt32 result;
			// Negative values fail to parse and throw.
			if ( UInt32.TryParse(attr.Value, out result) )
				return result;
			throw GetExceptionAttrInvalidValue(attr);
		}

		/// <summary>
		/// Return boolean value stored in attribute as 0 or 1
		/// </summary>
		/// <param name="attr">instance of XmlAttribute interface</param>
		/// <returns>boolean</returns>
		public static bool GetValueAsBoolean(XmlAttribute attr)
		{
			Int32 result;
			// Only 0 and 1 are accepted, so text such as true throws.
			if ( Int32.TryParse(attr.Value, out result) )
			{
				if ( result == 0 )
					return	false;
				if ( result == 1 )
					return	true;
			}
			throw GetExceptionAttrInvalidValue(attr);
		}

		/// <summary>
		/// Return DateTime value stored in attribute
		/// </summary>
		/// <param name="attr">instance of XmlAttribute interface</param>
		/// <returns>DateTime</returns>
		public static DateTime GetValueAsDateTime(XmlAttribute attr)
		{
			try
			{
				// The result has DateTimeKind.Unspecified. Any parse failure is rethrown with its
				// message appended.
				DateTime result = XmlConvert.ToDateTime(attr.Value, XmlDateTimeSerializationMode.Unspecified);
				return result;
			}
			catch ( Exception ex )
			{
				throw	GetExceptionAttrInvalidValue(attr, ex);
			}
		}

		/// <summary>
		/// Return enumeration value stored in attribute. Case insensitive
		/// </summary>
		public static T GetValueAsEnum<T>(XmlAttribute attr)
		{
			System.Type enumType = typeof(T);
			// Matches member names only, ignoring case. Numeric text is rejected, and the first
			// matching member is returned.
			string requiredValue = attr.Value.ToLower();

			foreach ( T enumValue in Enum.GetValues(enumType) )
			{
				if ( enumValue.ToString().ToLower() == requiredValue )
					return enumValue;
			}

			throw GetExceptionAttrInvalidValue(attr);
		}

		/// <summary>
		/// Return enumeration value stored in attribute. Case insensitive
		/// </summary>
		public static T GetValueAsEnum<T>(XmlAttribute attr, string prefix)
		{
			System.Type enumType = typeof(T);
			// The prefix is prepended before comparing, so prefix Mode and value auto match a
			// member ModeAuto.
			string requiredValue = (prefix + attr.Value).ToLower();

			foreach ( T enumValue in Enum.GetValues(enumType) )
			{
				if ( enumValue.ToString().ToLower() == requiredValue )
					return enumValue;
			}

			throw GetExceptionAttrInvalidValue(attr);
		}
	}
}
