/*
 * Data-quality marks exposed to COM, numbered -1, then 0 to 6 without gaps.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("D3D9D1E7-F775-4B16-B56C-DE2C07DEFDD6"), ComVisible(true)]
    public enum ValidityDataTypes
    {
        ValidityDataTypeUndefined = -1,
        /// <summary>
        /// This member is zero, so default(ValidityDataTypes) is Good rather than Undefined.
        /// </summary>
        ValidityDataTypeGood = 0,
        ValidityDataTypeHandmade = 1,
        ValidityDataTypeAbsent = 2,
        ValidityDataTypeDoubtful = 3,
        ValidityDataTypeError = 4,
        ValidityDataTypeNodata = 5,
        ValidityDataTypeOutdated = 6
    }
}
