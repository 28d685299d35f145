// Stand-in for the FastReport report engine (not the real product): borders, fills, alignments
// and named styles, with only the members that 020 calls.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using FastReport.Utils;
using PdfSharp.Drawing;

namespace FastReport
{
    public enum HorzAlign { Left, Center, Right, Justify }

    public enum VertAlign { Top, Center, Bottom }

    [Flags]
    public enum BorderLines { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, All = 15 }

    public class BorderLine
    {
        public BorderLine()
        {
            Width = 1;
            Color = Color.Black;
        }

        public float Width { get; set; }
        public Color Color { get; set; }

        internal void Draw(XGraphics g, float x1, float y1, float x2, float y2)
        {
            g.DrawLine(new XPen(XColor.FromArgb(Color.ToArgb()), Width), x1, y1, x2, y2);
        }
    }

    /// <summary>Which sides are drawn (Lines), and each side's width and colour.</summary>
    public class Border
    {
        public Border()
        {
            LeftLine = new BorderLine();
            TopLine = new BorderLine();
            RightLine = new BorderLine();
            BottomLine = new BorderLine();
        }

        public BorderLines Lines { get; set; }
        public BorderLine LeftLine { get; private set; }
        public BorderLine TopLine { get; private set; }
        public BorderLine RightLine { get; private set; }
        public BorderLine BottomLine { get; private set; }

        /// <summary>Sets all four sides.</summary>
        public float Width
        {
            get { return TopLine.Width; }
            set { LeftLine.Width = TopLine.Width = RightLine.Width = BottomLine.Width = value; }
        }

        public Color Color
        {
            get { return TopLine.Color; }
            set { LeftLine.Color = TopLine.Color = RightLine.Color = BottomLine.Color = value; }
        }

        public Border Clone()
        {
            Border border = new Border();
            border.Lines = Lines;
            border.LeftLine = Copy(LeftLine);
            border.TopLine = Copy(TopLine);
            border.RightLine = Copy(RightLine);
            border.BottomLine = Copy(BottomLine);
            return border;
        }

        private static BorderLine Copy(BorderLine line)
        {
            return new BorderLine { Width = line.Width, Color = line.Color };
        }

        internal void Draw(XGraphics g, float x, float y, float w, float h)
        {
            if ((Lines & BorderLines.Left) != 0) LeftLine.Draw(g, x, y, x, y + h);
            if ((Lines & BorderLines.Top) != 0) TopLine.Draw(g, x, y, x + w, y);
            if ((Lines & BorderLines.Right) != 0) RightLine.Draw(g, x + w, y, x + w, y + h);
            if ((Lines & BorderLines.Bottom) != 0) BottomLine.Draw(g, x, y + h, x + w, y + h);
        }
    }

    public class SolidFill
    {
        public SolidFill(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>A named set of looks; each Apply flag says which of them an object takes.</summary>
    public class Style
    {
        public Style()
        {
            Border = new Border();
            Fill = new SolidFill(Color.Transparent);
            TextFill = new SolidFill(Color.Black);
            // The stub's default style font is Times New Roman 12, unlike FastReport, whose styles
            // start with its default font, Arial 10.
            Font = new Font("Times New Roman", 12);
            ApplyBorder = ApplyFill = ApplyFont = ApplyTextFill = true;
        }

        public string Name { get; set; }
        public bool ApplyBorder { get; set; }
        public bool ApplyFill { get; set; }
        public bool ApplyFont { get; set; }
        public bool ApplyTextFill { get; set; }
        public Border Border { get; set; }
        public SolidFill Fill { get; set; }
        public SolidFill TextFill { get; set; }
        public Font Font { get; set; }

        /// <summary>Report files are not written by the stand-in; overrides add their values.</summary>
        public virtual void Serialize(FRWriter writer)
        {
        }
    }

    public class StyleCollection : Collection<Style>
    {
        /// <summary>The style of that name, or null.</summary>
        internal Style Find(string name)
        {
            foreach (Style style in this)
            {
                if (style.Name == name) return style;
            }
            return null;
        }
    }
}
