namespace Zenledor.AstdOnlineDevPort
{
    /// <summary>
    /// Raw byte stream to an online device.
    /// </summary>
    public interface IAstdDevStream
    {
        uint Read(byte[] buffer, uint offset, uint size);

        void Write(byte[] buffer, uint offset, uint size);
    }
}
