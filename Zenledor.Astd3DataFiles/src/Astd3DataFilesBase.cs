/*
 * Wraps an Astd3 file object for derived data-file classes. The constructor creates the file
 * object and passes it the expected version. Open checks the mode, creates the folder for create
 * and RC modes, and picks sequential scanning for AIP and AIG types or random scanning otherwise.
 * It then opens the file between the before and after hooks, reads back the real version, and in
 * RC mode writes a header. Close clears state, ignores hook exceptions and closes the file. Static
 * helpers convert between strings and 256-element Windows-1251 zero-terminated buffers.
 */
using System;
using Astd3DataFileLib;
using Zenledor.DomainObjects;
using Zenledor.AstdFilesCommon;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Zenledor.Astd3DataFiles
{
	[Guid("C3370A30-0AE3-4C3F-92FE-0C6E91CC547F")]
	[ComVisible(true)]
	public class Astd3DataFilesBase
	{
		
		private const uint WIN_1251 = 1251;

		protected IAstd3File m_File;
		private string m_FileName;

		protected bool m_fOpened;
		protected uint m_CurrentVersion;
		protected E_ASTD3_FILE_OPEN_MODE m_OpenMode = 0;
		protected readonly Astd3DataFileTypes m_FileType;
		
		protected Astd3DataFilesBase(uint currentVersion, Astd3DataFileTypes fileType)
		{
			m_File = new Astd3FileClass();
			m_CurrentVersion = currentVersion;
			m_FileType = fileType;
			
			((IAstd3FileInnerInfo)m_File).SetCurrentVersion(m_CurrentVersion);

			m_fOpened = false;
		}
		/// <summary>
		/// Throws when the file is already open. Open calls it first, so a second Open without
		/// Close fails before any state changes.
		/// </summary>
		protected void CheckOpened()
		{
			if (m_fOpened)
				throw new Astd3DataFileException(ResourceLoaderStr.GetString("FileAlreadyOpened"));
		}
		/// <summary>
		/// This is the data type written into the header by the CodePage setter and by Open in RC
		/// mode. Derived classes override it, and the base returns Unknown.
		/// </summary>
		protected virtual byte[] Astd3DataFileType
		{
			get{ return CheckFileTypeBase.Unknown; }
		}
		protected virtual void OnBeforeOpen(E_ASTD3_FILE_OPEN_MODE mode)
		{
		}
		protected virtual void OnAfterOpen(E_ASTD3_FILE_OPEN_MODE mode)
		{
		}
		protected virtual void OnBeforeClose()
		{
		}
		protected virtual void OnAfterClose()
		{
		}
		///<summary>
		///Устанавливает Текущий язык  
		///</summary>

			public uint LangID
			{
				// Also replaces the calling thread's culture, which ResourceLoaderStr uses to
				// choose message text. The value must be a valid culture identifier, or
				// CultureInfo throws.
				set{ m_File.LangID = value;
				// Очень важный код!
				// Меняет текущий язык Языкового Стандарта
				System.Threading.Thread.CurrentThread.CurrentCulture
					= new System.Globalization.CultureInfo((int)value);
				}				
			}
		///<summary>
		///Устанавливает Кодовую страницу для кодирования/декодирования текста  
		///</summary>

			public uint CodePage
			{
				get{ return m_File.Header.CodePage; }
				set
				{
					// Header changes are allowed only when the stored mode is RC or MC; any other
					// mode throws NotSupportedException.
					if( m_OpenMode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC &&
						m_OpenMode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_MC )
						throw new NotSupportedException();

					// The header is rebuilt whole, so the data type is taken again from
					// Astd3DataFileType together with the new code page.
					ASTD3_FILE_HEADER hdr;
					hdr.CodePage = value;
					hdr.DataType = Astd3DataFileType;
					
					m_File.Header = hdr;
				}
			}
		///<summary>
		///Устанавливает Значение системного идентификатора  
		///</summary>		
			public ASTD3_SYSTEM_ID SystemID
			{
				get{ return m_File.SystemID; }
				set
				{
					if( m_OpenMode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC &&
						m_OpenMode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_MC )
						throw new NotSupportedException();

					m_File.SystemID = value;
				}
			}
		///<summary>
		///Получает Имя открытого интеллектуального файла 
		///</summary>
			
			public string FileName{ get{ return m_FileName; } }
		///<summary>
		///Открывает интеллектуальный файл 
		///</summary>
		///<param name="fileName"> имя файла который будет открыт для работы </param>
		///<param name="openMode"> код режима открытия файла </param>
		public void Open( string fileName, E_ASTD3_FILE_OPEN_MODE openMode ) 
		{
			CheckOpened();

			string dir;
			E_SCAN_MODE scanMode;
			
			switch( openMode )
			{
			case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_CREATE_RW:
			case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC:
				// Create and RC modes get their parent folder created if it is missing; RO and MC
				// skip this step.
				dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
				bool fExists = Directory.Exists(dir);
				if ( !fExists )
				{
					Directory.CreateDirectory(dir);
				}
				break;
			case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RO:
			case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_MC:
				break;
			default:
				throw new NotSupportedException();
			}

			// The mode is stored before the file is opened, so if m_File.Open throws, m_OpenMode
			// keeps this value while m_fOpened stays false.
			m_OpenMode = openMode;

			switch( m_FileType )
			{
			case Astd3DataFileTypes.AIP:
			case Astd3DataFileTypes.AIG:
                scanMode = E_SCAN_MODE.E_SCAN_SEQ;
				break;
			default:
                scanMode = E_SCAN_MODE.E_SCAN_RAND;					
				break;
			}
			
			OnBeforeOpen(openMode);
			m_File.Open(fileName, openMode, scanMode);
			
			// ... открыли
			((IAstd3FileInnerInfo)m_File).GetCurrentVersion(ref m_CurrentVersion);
			
			OnAfterOpen(openMode);
			
			m_FileName = fileName;
			m_fOpened = true;
			
			// In RC mode the header is written right after opening with code page 1251; a later
			// CodePage set can replace it.
			if( openMode == E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC )
			{				
				ASTD3_FILE_HEADER hdr;
				hdr.CodePage = WIN_1251;
				hdr.DataType = Astd3DataFileType;
					
				m_File.Header = hdr;
			}
		}
		///<summary>
		///Закрывает интеллектуальный файл, который был открыт методом Open 
		///</summary>
		public void Close()             
		{
			if( m_fOpened )
			{
				// State is cleared first, so the object counts as closed even if m_File.Close
				// throws. Hook exceptions are swallowed so the file close still runs.
				m_FileName = "";
				m_fOpened = false;
               
				try
				{
					OnBeforeClose();
				}
				catch
				{}
				m_File.Close();
				try
				{
					OnAfterClose();
				}
				catch
				{}
				m_OpenMode = 0;
 
			}
		}
		public static sbyte[] ConvertCSharpStringToCharArray(string cSharpString)
		{
			// The text must encode to at most 255 bytes to leave room for the 0 terminator, and
			// longer text throws. For example, "abc" gives 97, 98, 99, then 0.
			sbyte[] charArr = new sbyte[256];

			Encoding win1251 = Encoding.GetEncoding(1251);
			byte[] arrByte = win1251.GetBytes(cSharpString.ToCharArray());
			Buffer.BlockCopy(arrByte, 0, charArr, 0, arrByte.Length);
			charArr[arrByte.Length] = 0;
			
			return charArr;
		}

		public static string ConvertCharArrayToCSharpString(sbyte[] charArray)
		{
			string returnValue;

			byte [] asciiBytes = new byte[256];
			char[] cSharchArray = new char[256];

			Decoder decoder = Encoding.GetEncoding(1251).GetDecoder();
            // Input longer than 256 elements makes this copy throw. Trim removes only leading and
            // trailing zeros, so "ab\0cd\0\0" gives "ab\0cd".
            Buffer.BlockCopy(charArray,0, asciiBytes, 0, charArray.Length);
		
			decoder.GetChars(asciiBytes, 0, charArray.Length, cSharchArray, 0);
			returnValue = new string(cSharchArray);

			return returnValue.Trim(new char[]{'\0'});
		}
	}
	internal class ResourceLoaderStr
	{
		static ResourceManager s_rm;

		public static String  GetString(string IDS)
		{
			try
			{
				// The ResourceManager is created on the first call and kept in a static field for
				// later calls.
				if(s_rm == null)
				{
					Assembly programAssembly;
					programAssembly = Assembly.GetExecutingAssembly();
					s_rm = new ResourceManager("Zenledor.Astd3DataFiles.Resources.Strings", programAssembly);
				}

				return s_rm.GetString(IDS, Thread.CurrentThread.CurrentCulture);
			}
			catch(MissingManifestResourceException)
			{
				// A missing resource file asserts in debug builds and returns the key wrapped in
				// ##, for example "##FileAlreadyOpened##". A missing key in an existing resource
				// returns null instead.
				System.Diagnostics.Debug.Assert(false,"НЕ НАЙДЕНА РЕСУРСНАЯ СТРОКА!!!", IDS);
				return "##" + IDS + "##";
		}
	}
}
}
