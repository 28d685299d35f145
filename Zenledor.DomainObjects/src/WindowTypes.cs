/*
 * Window function choices exposed to COM; implicit numbering gives Rect 1 through KaiserBessel 5.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("14ED5176-524E-4552-9D46-46C1828EC520"), ComVisible(true)]
    public enum WindowTypes
    {
        WindowTypeUndefined = -1,
        WindowTypeRect = 1,
        WindowTypeCos2,
        WindowTypeHamming,
        WindowTypeFlatTop,
        WindowTypeKaiserBessel
    }
}
