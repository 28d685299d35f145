/*
 * Looks up localized message strings for this assembly's exceptions and creates the resource
 * manager on the first call.
 */
using System.Resources;
using System.Reflection;
using System.Diagnostics;
namespace Zenledor.Astd3DataFiles
{
	internal class ResourceLoaderStr
	{
		static ResourceManager s_rm;
		///<summary>
        /// Получить строку из ресурса по ИД
        ///</summary>
        ///<param name="IDS">Ид строки ресурсов</param>
        ///<returns>Строка</returns>
        public static string GetString( string IDS) 
		{     
			string res;
			try
			{
                if( s_rm==null )
                {
				    Assembly assembly=Assembly.GetAssembly( typeof( Astd3TndFile3 ) );
				    s_rm = new ResourceManager("Zenledor.Astd3DataFiles.Resources.Strings", assembly );
                }
				res=s_rm.GetString(IDS);
			}
			catch( MissingManifestResourceException  )
			{
				// If the resource set cannot be found, debug builds assert, and every build
				// returns the ID wrapped in ## so the message still shows which string was
				// requested.
				Debug.Assert( false ,"НЕ НАЙДЕНА РЕСУРСНАЯ СТРОКА!!!", IDS );
				res="##"+IDS+"##";
			}
			return res;
		}
	}
}
