/*
 * Unit codes exposed to COM, grouped into numeric hundreds and written as a mix of hex and decimal
 * literals; the explicit values fix the integers that COM callers see.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("8F5846B1-B7C9-474e-8C15-C1D16C615265"), ComVisible(true)]
    public enum UnitTypes
    {
        UnitType_Undefined = -1,
        /// <summary>
        /// Apart from -1, codes 1 to 4 are the only values below 100.
        /// </summary>
        UnitType_int = 1,
        UnitType_real = 2,
        UnitType_ascii = 3,
        UnitType_string = 4,
        /// <summary>
        /// 0x65 is 101; this block uses 101 to 104, 111 to 113, 121 and 123, with 104 written in
        /// decimal.
        /// </summary>
        UnitType_m_s2 = 0x65,
        UnitType_mm_s = 0x66,
        UnitType_mkm = 0x67,
        UnitType_mv = 104,
        UnitType_g = 0x6f,
        UnitType_in_s = 0x70,
        UnitType_mils = 0x71,
        UnitType_in_s2 = 0x79,
        UnitType_in = 0x7b,
        /// <summary>
        /// 0xc9 is 201; this block runs from 201 to 205 without gaps.
        /// </summary>
        UnitType_Hz = 0xc9,
        UnitType_rpm = 0xca,
        UnitType_cpm = 0xcb,
        UnitType_dps = 0xcc,
        UnitType_rps = 0xcd,
        /// <summary>
        /// 0x12d is 301; the block runs to 0x155, which is 341, with decimal literals such as 310
        /// and 320 in sequence.
        /// </summary>
        UnitType_Cels = 0x12d,
        UnitType_Kelv = 0x12e,
        UnitType_Pa = 0x12f,
        UnitType_kPa = 0x130,
        UnitType_MPa = 0x131,
        UnitType_kg_cm2 = 0x132,
        UnitType_Atm = 0x133,
        UnitType_Bar = 0x134,
        UnitType_m3_s = 0x135,
        UnitType_m3_min = 310,
        UnitType_m3_hour = 0x137,
        /// <summary>
        /// 0x139 is 313, so 312 is skipped after UnitType_m3_hour at 311.
        /// </summary>
        UnitType_kg_s = 0x139,
        UnitType_kg_min = 0x13a,
        UnitType_kg_hour = 0x13b,
        UnitType_m2_s = 0x13c,
        UnitType_W_h = 0x13d,
        UnitType_kW_h = 0x13e,
        UnitType_W = 0x13f,
        UnitType_kW = 320,
        UnitType_MW = 0x141,
        UnitType_J_moll = 0x142,
        UnitType_J_m3 = 0x143,
        UnitType_V = 0x144,
        UnitType_kV = 0x145,
        UnitType_percent = 0x146,
        UnitType_m3 = 0x147,
        UnitType_kg_m3 = 0x148,
        UnitType_J = 0x149,
        UnitType_kg_cal = 330,
        UnitType_m3_kg = 0x14b,
        UnitType_J_cm = 0x14c,
        UnitType_kg = 0x14d,
        UnitType_mm = 0x14e,
        UnitType_cm = 0x14f,
        UnitType_m = 0x150,
        UnitType_m_S = 0x151,
        UnitType_L = 0x152,
        UnitType_TechAtm = 0x153,
        UnitType_A = 340,
        UnitType_mA = 0x155,
        /// <summary>
        /// 0x1f5 is 501, so this pair is 501 and 502.
        /// </summary>
        UnitType_rad = 0x1f5,
        UnitType_deg = 0x1f6,
        /// <summary>
        /// 0x259 is 601; values run without gaps to 0x26d, which is 621, including 620 written in
        /// decimal.
        /// </summary>
        UnitType_msec = 0x259,
        UnitType_sec = 0x25a,
        UnitType_min = 0x25b,
        UnitType_hr = 0x25c,
        UnitType_day = 0x25d,
        UnitType_month = 0x25e,
        UnitType_year = 0x25f,
        UnitType_th_hr = 0x260,
        UnitType_mg_m3 = 0x261,
        UnitType_MJ = 0x262,
        UnitType_KJ_kg = 0x263,
        UnitType_g_s = 0x264,
        UnitType_kg_hr = 0x265,
        UnitType_tonne_day = 0x266,
        UnitType_tonne_month = 0x267,
        UnitType_tonne_quarter = 0x268,
        UnitType_tonne_hr = 0x269,
        UnitType_n_m = 0x26a,
        UnitType_MJ_kg = 0x26b,
        UnitType_J_kg_K = 620,
        UnitType_m2_5_min = 0x26d,
        // Unit classes that 021's reports test (default precision, units not shown)
        HistClc = 1001, HistEtm, OldHistClc, OldHistEtm, Normalized, Current, Tangage, Voltage, Moving,
        /// <summary>
        /// The count carries on from the line above, so Temperature is 1010 and BD_dB ends the run
        /// at 1017.
        /// </summary>
        Temperature, TemperatureF, RotationSpeed, Pressure, ShockPulse, ShockTacho, WaveLength, BD_dB
    }
}
