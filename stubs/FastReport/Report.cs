// Stand-in for the FastReport report engine (not the real product): the report and its pages,
// with only the members that 020 calls.
using System;
using System.Collections.Generic;
using FastReport.Engine;
using FastReport.Export;

namespace FastReport
{
    public class Report : Base, IDisposable
    {
        public Report()
        {
            Styles = new StyleCollection();
            Pages = new ObjectCollection<ReportPage>(this);
            Dictionary = new Data.Dictionary();
            Engine = new ReportEngine(this);
        }

        /// <summary>Raised by Prepare after the styles are applied and before any band prints.</summary>
        public event EventHandler StartReport;

        public StyleCollection Styles { get; set; }
        /// <summary>The stand-in prepares in one pass.</summary>
        public bool DoublePass { get; private set; }
        public ObjectCollection<ReportPage> Pages { get; private set; }
        public Data.Dictionary Dictionary { get; private set; }
        public ReportEngine Engine { get; private set; }

        /// <summary>Lays the pages out into Engine.PreparedPages, which Export writes.</summary>
        public void Prepare()
        {
            foreach (ReportPage page in Pages)
            {
                ApplyStyles(page.PageFooter);
                foreach (BandBase band in page.Bands) ApplyStyles(band);
            }
            if (StartReport != null) StartReport(this, EventArgs.Empty);
            Engine.Run();
        }

        public void Export(ExportBase export, string fileName)
        {
            export.Export(this, fileName);
        }

        /// <summary>Disposes the images of pictures that own them.</summary>
        public void Dispose()
        {
            foreach (ReportPage page in Pages)
            {
                foreach (BandBase band in page.Bands)
                {
                    foreach (ReportComponentBase obj in band.Objects)
                    {
                        PictureObject picture = obj as PictureObject;
                        if (picture != null && picture.ShouldDisposeImage && picture.Image != null) picture.Image.Dispose();
                    }
                }
            }
        }

        private void ApplyStyles(ReportComponentBase obj)
        {
            if (obj == null) return;
            Style style = Styles.Find(obj.Style);
            if (style != null) obj.ApplyStyle(style);
            foreach (ReportComponentBase child in obj.Children) ApplyStyles(child);
        }
    }

    /// <summary>Paper size and margins in millimetres; the caller swaps width and height for landscape.</summary>
    public class ReportPage : Base
    {
        private PageFooterBand m_PageFooter;

        public ReportPage()
        {
            PaperWidth = 210;
            PaperHeight = 297;
            LeftMargin = RightMargin = TopMargin = BottomMargin = 10;
            Bands = new ObjectCollection<BandBase>(this);
        }

        public float PaperWidth { get; set; }
        public float PaperHeight { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public bool Landscape { get; set; }
        /// <summary>Bands print in the order they were added.</summary>
        public ObjectCollection<BandBase> Bands { get; private set; }

        public PageFooterBand PageFooter
        {
            get { return m_PageFooter; }
            set { m_PageFooter = value; if (value != null) value.Parent = this; }
        }
    }
}

namespace FastReport.Data
{
    public class Dictionary
    {
        private readonly Dictionary<string, int> m_Counts = new Dictionary<string, int>();

        /// <summary>The base name with a number not yet given for it: Band1, Band2, ...</summary>
        public string CreateUniqueName(string baseName)
        {
            int count;
            m_Counts.TryGetValue(baseName, out count);
            m_Counts[baseName] = ++count;
            return baseName + count;
        }
    }
}
