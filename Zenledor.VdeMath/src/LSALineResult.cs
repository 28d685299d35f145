/*
 * Receives a straight-line fit from LSALineCalculate as nine doubles, 72 bytes in total, so the
 * field order must match the native struct.
 */
namespace Zenledor.VdeMath
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct LSALineResult
    {
	    public double	A0;
	    public double	A1;
	    public double	A0StandartError;
	    public double	A1StandartError;
	    public double	R;
	    public double	S;
	    public double	XMedium;
	    public double	YMedium;
	    public double   TA1;
    }
}
