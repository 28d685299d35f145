namespace Zenledor.AstdOnlineDevPort
{
    /// <summary>
    /// The short- and long-data connections of one online device.
    /// </summary>
    public interface IAstdDevStreamPair
    {
        IAstdDevStream ShortDataConnection { get; set; }

        IAstdDevStream LongDataConnection { get; set; }
    }
}
