/*
 * Looks up localized strings by id from the assembly's embedded Strings resources, creating the
 * ResourceManager on first use.
 */
using System.Resources;
using System.Reflection;

namespace Zenledor.ASTDReportsGen
{
	/// <summary>
	/// Загрузка строк по нужному идентификатору
	/// </summary>
	class ResourceLoaderStr
	{
		private static ResourceManager s_rm;

		public static string GetString(string IDS)
		{
			try
			{
				if ( s_rm == null )
					s_rm = new ResourceManager("Zenledor.ASTDReportsGen.Resources.Strings", Assembly.GetExecutingAssembly());

				return	s_rm.GetString(IDS);
			}
			catch ( MissingManifestResourceException )
			{
				// A missing resource set yields the id wrapped in ## markers instead of an
				// exception.
				return	"##"+IDS+"##";
			}
		}
	}
}
