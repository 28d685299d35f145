using Zenledor.ASTDCommonInterfaces;
using Zenledor.VD_SCADA_Facade_3_1;

namespace CPE_Lib
{
    /// <summary>
    /// Base of a methodic that the processing engine loads by type name: Config with its XML and
    /// blob access, Init with the slice that it works on, Execute on every cycle, DeInit at the end.
    /// </summary>
    public abstract class CPE_Methodic
    {
        public ILogWriter LogWriter { get; set; }
        public Slice SliceData { get; set; }

        public abstract bool Config(string data, CPE_DataBlobAccess data_access);

        public abstract void Execute();

        /// <summary>
        /// Computes the methodic's polynomial points and constants for the server's configuration view.
        /// </summary>
        public abstract void FillConfigData(MethodicConfigDataDO methodicConfigData);

        public virtual void Init(Slice data)
        {
            SliceData = data;
        }

        public virtual void DeInit()
        {
            SliceData = null;
        }
    }
}
