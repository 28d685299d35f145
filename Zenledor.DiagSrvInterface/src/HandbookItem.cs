/*
 * Serializable handbook entry: an integer ID, its text definition, and the System.Drawing colors
 * used for its text and background.
 */
using System;
using System.Drawing;

namespace Zenledor.DiagSrvInterface
{
    [Serializable]
    public class HandbookItem
    {
        public int ItemID { get; set; }

        public string Definition { get; set; }

        public Color TextColor { get; set; }

        public Color BackgroundColor { get; set; }
    }
}
