/*
 * Serializable named trend of characteristics, with long time stamps in Times kept alongside the
 * Chars collection.
 */
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    [Serializable]
    public class CharacteristicTrendDO
    {
        public IList<long> Times { get; set; }

        public IList<Characteristic> Chars { get; set; }

        public string Name { get; set; }
    }
}
