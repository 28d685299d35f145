namespace CPE_Enum_Constants
{
    public class CPE_Enum_Const
    {
        /// <summary>
        /// Whole-number markers, so exact == comparison with a double works.
        /// </summary>
        public const double value_INCORRECT = -999;
        public const double value_SWITCH_OFF = -111;
    }

    /// <summary>
    /// Setting for how a dropdown menu attribute is used.
    /// </summary>
    public enum CPE_cfg_Attr
    {
        /// <summary>
        /// Value 0, the default for an unset field.
        /// </summary>
        NotUse,
        Use,
        UseOption,
        indef = NotUse,
        noAttr = Use,
        Attr = UseOption
    }

    /// <summary>
    /// Setting for how the default value of a dropdown menu is chosen.
    /// </summary>
    public enum CPE_cfg_defValue
    {
        NotUse,
        Use,
        Forced,
        defAttrBadSetConst = Use,
        defAttrAlwaysSetConst = Forced
    }
}
