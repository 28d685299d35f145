/*
 * Serializable result of a parameter-properties request: an array of tag, name and unit-type
 * entries, plus any exception raised while the request ran.
 */
using System;

namespace Zenledor.DiagSrvInterface
{
    [Serializable]
    public class ParamPropertiesDO
    {
        public string Tag { get; set; }
        public string Name { get; set; }
        public int UnintType { get; set; }
    }

    [Serializable]
    public class ParamPropertiesRequestResult
    {
        public ParamPropertiesDO[] ParamProperties { get; set; }
        public Exception RequestException { get; set; }
    }
}
