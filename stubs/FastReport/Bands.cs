// Stand-in for the FastReport report engine (not the real product): bands, lines and pictures,
// with only the members that 020 calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Drawing;

namespace FastReport
{
    /// <summary>A horizontal strip of the page that holds objects placed relative to its top.</summary>
    public class BandBase : ReportComponentBase
    {
        public BandBase()
        {
            Objects = new ObjectCollection<ReportComponentBase>(this);
        }

        /// <summary>A band that breaks may split its table between pages.</summary>
        public bool CanBreak { get; set; }
        public ObjectCollection<ReportComponentBase> Objects { get; private set; }

        public IEnumerable<ReportComponentBase> ChildObjects
        {
            get { return Objects; }
        }

        internal override IEnumerable<ReportComponentBase> Children
        {
            get { return Objects; }
        }

        internal override void Widened(float grown)
        {
            foreach (ReportComponentBase obj in Objects)
            {
                if ((obj.Anchor & AnchorStyles.Right) == 0) continue;
                if ((obj.Anchor & AnchorStyles.Left) != 0) obj.Width += grown;
                else obj.Left += grown;
            }
        }

        /// <summary>Height that holds every object at its printed height.</summary>
        public float CalcHeight()
        {
            float height = 0;
            foreach (ReportComponentBase obj in Objects)
            {
                height = Math.Max(height, obj.Top + obj.PrintHeight());
            }
            return height;
        }

        internal override float PrintHeight()
        {
            float height = CalcHeight();
            return (CanGrow && height > Height) || (CanShrink && height < Height) ? height : Height;
        }
    }

    /// <summary>Without a data source a data band prints once, in the order it was added to its page.</summary>
    public class DataBand : BandBase
    {
    }

    /// <summary>Printed at the bottom of every page, after SaveState.</summary>
    public class PageFooterBand : BandBase
    {
    }

    /// <summary>A line from (Left, Top) to (Left + Width, Top + Height) in the border's colour and width.</summary>
    public class LineObject : ReportComponentBase
    {
        internal override void Draw(XGraphics g)
        {
            Border.TopLine.Draw(g, Left, Top, Left + Width, Top + Height);
        }
    }

    public class PictureObject : ReportComponentBase
    {
        private Image m_Image;
        private PictureBoxSizeMode m_SizeMode = PictureBoxSizeMode.Zoom;
        private float m_MaxWidth;

        /// <summary>Whether disposing the report disposes the image.</summary>
        public bool ShouldDisposeImage { get; set; }

        /// <summary>AutoSize takes the image's size in pixels, scaled down to MaxWidth; other modes stretch the image.</summary>
        public PictureBoxSizeMode SizeMode
        {
            get { return m_SizeMode; }
            set { m_SizeMode = value; FitImage(); }
        }

        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; FitImage(); }
        }

        /// <summary>Largest width of an auto-sized picture; 0 is no limit.</summary>
        public float MaxWidth
        {
            get { return m_MaxWidth; }
            set { m_MaxWidth = value; FitImage(); }
        }

        private void FitImage()
        {
            if (m_Image == null || m_SizeMode != PictureBoxSizeMode.AutoSize) return;
            Width = m_Image.Width;
            Height = m_Image.Height;
            if (m_MaxWidth > 0 && Width > m_MaxWidth)
            {
                Height = Height * m_MaxWidth / Width;
                Width = m_MaxWidth;
            }
        }

        internal override void Draw(XGraphics g)
        {
            if (m_Image != null)
            {
                MemoryStream png = new MemoryStream();
                m_Image.Save(png, ImageFormat.Png);
                png.Position = 0;
                g.DrawImage(XImage.FromStream(png), Left, Top, Width, Height);
            }
            base.Draw(g);
        }
    }
}
