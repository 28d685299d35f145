/*
 * Exposes the C runtime _controlfp routine from msvcrt.dll with the Cdecl convention, together
 * with the control-word bit constants passed to it.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Zenledor.VD_SCADA_VCSLib {
  [SuppressUnmanagedCodeSecurity]
  public static class UnsafeNativeMethods {
    public const int _RC_NEAR = 0x00000000;

    public const int _PC_53 = 0x00010000;

    public const int _EM_INVALID = 0x00000010;
    public const int _EM_UNDERFLOW = 0x00000002;
    public const int _EM_ZERODIVIDE = 0x00000008;
    public const int _EM_OVERFLOW = 0x00000004;
    public const int _EM_INEXACT = 0x00000001;
    public const int _EM_DENORMAL = 0x00080000;

    /// <summary>
    /// The constants use distinct bits, so adding them equals OR-ing them:
    /// 0x10000+0x10+0x8+0x4+0x2+0x1+0x80000 = 0x9001F, and _RC_NEAR adds 0.
    /// </summary>
    public const int _CW_DEFAULT = (_RC_NEAR +
      _PC_53 +
      _EM_INVALID +
      _EM_ZERODIVIDE +
      _EM_OVERFLOW +
      _EM_UNDERFLOW +
      _EM_INEXACT +
      _EM_DENORMAL);

    public const int CONTROL_FP_MASK = 0xFFFFF;

    [DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
    public static extern int _controlfp(int newControl, int mask);
  }
}
