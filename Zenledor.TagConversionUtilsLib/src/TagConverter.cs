using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Zenledor.TagConversionUtilsLib
{
    /// <summary>
    /// Kind of a tag: the first letter of its text and the top byte of its 64-bit form.
    /// </summary>
    public enum TagPrefixes
    {
        Unknown = 0,
        Common = 'C',
        Device = 'D',
        Element = 'E',
        Machine = 'M',
        Regime = 'R',
        Tacho = 'T',
        Tachometer = Tacho,
        Vibro = 'V',
        Vibration = Vibro,
        VibroParameterTag = Vibro,
    }

    /// <summary>Common tags ("CT" is the common time).</summary>
    public enum CommonTagIDs
    {
        BaseTime = 'B',
        LastCalculationTime_TaskUnknown = 'C',
        MachineLocalTime = 'L',
        NEW_DATA_TIME = 'N',
        Time = 'T',
    }

    /// <summary>Machine tags ("MC7" is recommendation 7); any letter is a machine tag kind.</summary>
    public enum MachineTagIDs
    {
        BOM = 0,
        RecomendationWord = 'C',
    }

    /// <summary>Element tags ("E1S" is the state of element 1); any letter is an element tag kind.</summary>
    public enum ElementTagIDs
    {
        BOF = 0,
        DiagnosesWord = 'D',
    }

    /// <summary>Device data tags, written "D{device}T{id}" ("D1T10").</summary>
    public enum DeviceTagIDs
    {
        DeviceType = 1,
        TachoDeviceType1,
        TachoDeviceType2,
        TachoDeviceType3,
        Time,
    }

    /// <summary>
    /// Parameter of a vibro, tacho or regime point. PointByIndex is the point's own value ("T2") or,
    /// for vibro, the parameter by its number ("V1H2"); the others are a letter ("T2T", "V1HD").
    /// </summary>
    public enum ParameterTagIDs
    {
        PointByIndex = 0,
        TableData = 'D',
        ErrorType = 'E',
        Time = 'T',
    }

    /// <summary>
    /// Converts tags between text and 64-bit forms. The 64-bit form holds, from the top byte down:
    /// the prefix letter (8 bits), the point/element/device number (16), the vibro direction (8),
    /// the parameter kind (8), 8 unused bits and the parameter number or index (16). Text that is
    /// not in the canonical form gives Invalid_Tag_Value, and Invalid_Tag_Value gives "".
    /// </summary>
    public static class TagConverter
    {
        public const long Invalid_Tag_Value = 0;

        // Vibro directions: the values of DomainObjects.DirectionTypes (Hor, Vert, Axial, None, RadX,
        // RadY) and their letters; any other direction is written as "(n)".
        private static readonly byte[] DirectionCodes = { 9, 10, 11, 12, 15, 16 };
        private const string DirectionLetters = "HVANXY";

        private static readonly Regex TagPattern = new Regex(
            @"^(?:(?<p>[CM])|(?<p>[TRE])(?<n>\d+)|(?<p>V)(?<n>\d+)(?:(?<d>[HVANXY])|\((?<dn>\d+)\))|(?<p>D)(?<n>\d+)T(?<dk>\d+))(?<k>[A-Z]?)(?<s>\d*)$");

        public static string IntTag2StrTag(long intTag)
        {
            TagPrefixes prefix = ExtractTagPrefix(intTag);
            int kind = Kind(intTag), sub = (ushort)intTag;
            if (prefix == TagPrefixes.Unknown || (prefix != TagPrefixes.Device && kind != 0 && (kind < 'A' || kind > 'Z')))
                return "";
            StringBuilder sb = new StringBuilder().Append((char)prefix);
            if (prefix != TagPrefixes.Common && prefix != TagPrefixes.Machine)
                sb.Append(Number(intTag));
            if (prefix == TagPrefixes.Device)
                return sb.Append('T').Append(kind).ToString();
            if (prefix == TagPrefixes.Vibro)
            {
                int i = Array.IndexOf(DirectionCodes, Direction(intTag));
                sb.Append(i >= 0 ? DirectionLetters[i].ToString() : "(" + Direction(intTag) + ")");
            }
            if (kind != 0)
                sb.Append((char)kind);
            if (kind != 0 ? sub != 0 : prefix == TagPrefixes.Vibro || (prefix == TagPrefixes.Machine && sub != 0))
                sb.Append(sub);
            return sb.ToString();
        }

        public static long StrTag2IntTag(string strTag)
        {
            string text = (strTag ?? "").Trim().ToUpperInvariant();
            Match m = TagPattern.Match(text);
            ushort number = 0, sub = 0;
            byte direction = 0, kind = 0;
            if (!m.Success
                || (m.Groups["n"].Success && !ushort.TryParse(m.Groups["n"].Value, out number))
                || (m.Groups["s"].Length > 0 && !ushort.TryParse(m.Groups["s"].Value, out sub))
                || (m.Groups["dn"].Success && !byte.TryParse(m.Groups["dn"].Value, out direction))
                || (m.Groups["dk"].Success && !byte.TryParse(m.Groups["dk"].Value, out kind)))
                return Invalid_Tag_Value;
            if (m.Groups["d"].Success)
                direction = DirectionCodes[DirectionLetters.IndexOf(m.Groups["d"].Value[0])];
            if (m.Groups["k"].Length > 0)
                kind = (byte)m.Groups["k"].Value[0];
            long tag = MakeTag((TagPrefixes)m.Groups["p"].Value[0], number, direction, kind, sub);
            // Only the canonical text of a tag converts ("V01H2" or "D1T10X" do not).
            return IntTag2StrTag(tag) == text ? tag : Invalid_Tag_Value;
        }

        public static TagPrefixes ExtractTagPrefix(long intTag)
        {
            TagPrefixes prefix = (TagPrefixes)((ulong)intTag >> 56);
            return Enum.IsDefined(typeof(TagPrefixes), prefix) ? prefix : TagPrefixes.Unknown;
        }

        public static long MakeCommonIntTag(CommonTagIDs id)
        {
            return MakeTag(TagPrefixes.Common, 0, 0, (int)id, 0);
        }

        public static long MakeTachoParameterIntTag(ushort point, ParameterTagIDs id)
        {
            return MakeTag(TagPrefixes.Tacho, point, 0, (int)id, 0);
        }

        public static long MakeRegimeParameterIntTag(ushort point, ParameterTagIDs id)
        {
            return MakeTag(TagPrefixes.Regime, point, 0, (int)id, 0);
        }

        public static long MakeVibroParameterIntTag(ushort point, ParameterTagIDs id, byte direction, byte paramNum)
        {
            return MakeTag(TagPrefixes.Vibro, point, direction, (int)id, paramNum);
        }

        public static string MakeVibroParameterStrTag(ushort point, ParameterTagIDs id, byte direction, byte paramNum)
        {
            return IntTag2StrTag(MakeVibroParameterIntTag(point, id, direction, paramNum));
        }

        // The ref Split methods below fill their arguments and return true only for a tag of their
        // prefix; SplitElementTag and SplitMachineTag always fill theirs.
        public static bool SplitCommonTag(long intTag, ref CommonTagIDs id)
        {
            if (ExtractTagPrefix(intTag) != TagPrefixes.Common)
                return false;
            id = (CommonTagIDs)Kind(intTag);
            return true;
        }

        public static bool SplitDeviceDataTag(long intTag, ref ushort device, ref DeviceTagIDs id)
        {
            if (ExtractTagPrefix(intTag) != TagPrefixes.Device)
                return false;
            device = Number(intTag);
            id = (DeviceTagIDs)Kind(intTag);
            return true;
        }

        public static bool SplitTachoParameterTag(long intTag, ref ushort point, ref ParameterTagIDs id)
        {
            return SplitPointTag(intTag, TagPrefixes.Tacho, ref point, ref id);
        }

        public static bool SplitRegimeParameterTag(long intTag, ref ushort point, ref ParameterTagIDs id)
        {
            return SplitPointTag(intTag, TagPrefixes.Regime, ref point, ref id);
        }

        public static bool SplitVibroParameterTag(long intTag, ref ushort point, ref ParameterTagIDs id, ref byte direction, ref byte paramNum)
        {
            if (!SplitPointTag(intTag, TagPrefixes.Vibro, ref point, ref id))
                return false;
            direction = Direction(intTag);
            paramNum = (byte)intTag;
            return true;
        }

        public static bool SplitElementTag(long intTag, out ushort element, out ElementTagIDs id, out ushort index)
        {
            element = Number(intTag);
            id = (ElementTagIDs)Kind(intTag);
            index = (ushort)intTag;
            return ExtractTagPrefix(intTag) == TagPrefixes.Element;
        }

        public static bool SplitMachineTag(long intTag, out MachineTagIDs id, out ushort index)
        {
            id = (MachineTagIDs)Kind(intTag);
            index = (ushort)intTag;
            return ExtractTagPrefix(intTag) == TagPrefixes.Machine;
        }

        private static bool SplitPointTag(long intTag, TagPrefixes prefix, ref ushort point, ref ParameterTagIDs id)
        {
            if (ExtractTagPrefix(intTag) != prefix)
                return false;
            point = Number(intTag);
            id = (ParameterTagIDs)Kind(intTag);
            return true;
        }

        private static long MakeTag(TagPrefixes prefix, ushort number, byte direction, int kind, ushort sub)
        {
            return (long)prefix << 56 | (long)number << 40 | (long)direction << 32 | (long)(byte)kind << 24 | sub;
        }

        private static ushort Number(long intTag) { return (ushort)(intTag >> 40); }

        private static byte Direction(long intTag) { return (byte)(intTag >> 32); }

        private static int Kind(long intTag) { return (byte)(intTag >> 24); }
    }
}
