using System;
using CPE_Lib;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_CliSrvCommon
{
    public static class CommonRoutines
    {
        /// <summary>
        /// Gets the name of the gas parameters file.
        /// </summary>
        /// <param name="shopID">The shop ID.</param>
        public static String GetGasParamsFileName(uint shopID)
        {
            // Shop 7 gives "ParamGas_7.xml".
            return String.Format(GAS_PARAMS_FILE_NAME_FORMAT, (object)shopID);
        }

        /// <summary>
        /// Validities the is valid.
        /// </summary>
        /// <param name="validity">The validity.</param>
        public static Boolean ValidityIsValid(this ValidityDataTypes validity)
        {
            // True for Valid and for Invalid alike, so this tells whether the code is one of these
            // two states. Any other value, including casts outside the enum, gives false.
            switch (validity)
            {
                case ValidityDataTypes.ValidityDataTypeGood:
                case ValidityDataTypes.ValidityDataTypeError:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The same test for a methodic's Slice status: true for Valid and bad, the statuses that
        /// the processing host pairs with ValidityDataTypeGood and ValidityDataTypeError.
        /// </summary>
        public static Boolean ValidityIsValid(CPE_ValidityDataTypes validity)
        {
            return validity == CPE_ValidityDataTypes.Valid || validity == CPE_ValidityDataTypes.bad;
        }

        private const String GAS_PARAMS_FILE_NAME_FORMAT = "ParamGas_{0}.xml";
    }
}
