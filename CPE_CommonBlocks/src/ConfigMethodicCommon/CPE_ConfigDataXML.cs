/*
 * Declares an empty class holding nothing but a parameterless constructor.
 */
namespace CPE_CommonBlocks.ConfigMethodicCommon
{
    public class CPE_ConfigDataXML
	{
		public CPE_ConfigDataXML()
		{

		}
	}
		
}
