/*
 * Model outcome codes, where LR_CROSSES is implicitly 1 and LR_NOCROSS is 2.
 */
namespace Zenledor.VdeMath
{
    public enum LinRegresModelState
    {
        LR_UNKNOWN = 0,
        LR_CROSSES,
        LR_NOCROSS
    }
}
