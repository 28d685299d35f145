// Stand-in for the FastReport report engine (not the real product): the base classes of the
// report object model, with only the members that 020 calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using FastReport.Utils;
using PdfSharp.Drawing;

namespace FastReport
{
    public abstract class Base
    {
        public string Name { get; set; }
        public Base Parent { get; set; }

        /// <summary>The report this object belongs to, found through its parents.</summary>
        public Report Report
        {
            get { return this as Report ?? (Parent == null ? null : Parent.Report); }
        }
    }

    /// <summary>A list of child objects; an added object gets the owner as its Parent.</summary>
    public class ObjectCollection<T> : Collection<T> where T : Base
    {
        private readonly Base m_Owner;

        public ObjectCollection(Base owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = m_Owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>Position and size in pixels (96 per inch), relative to the parent.</summary>
    public class ComponentBase : Base
    {
        private float m_Width;

        public float Left { get; set; }
        public float Top { get; set; }

        /// <summary>A band that gets wider moves its objects anchored right, or widens those anchored left and right.</summary>
        public float Width
        {
            get { return m_Width; }
            set { float grown = value - m_Width; m_Width = value; Widened(grown); }
        }

        public float Height { get; set; }
        public AnchorStyles Anchor { get; set; }
        // Kept for the caller; the stand-in's layout places objects by Left/Top/Width only.
        public DockStyle Dock { get; set; }

        internal virtual void Widened(float grown)
        {
        }
    }

    public class ReportComponentBase : ComponentBase
    {
        public ReportComponentBase()
        {
            Style = string.Empty;
            Border = new Border();
        }

        /// <summary>Name of a style of Report.Styles; Prepare applies it once, before any band prints.</summary>
        public string Style { get; set; }
        public bool CanGrow { get; set; }
        public bool CanShrink { get; set; }
        public Border Border { get; set; }

        public virtual void ApplyStyle(Style style)
        {
            if (style.ApplyBorder) Border = style.Border.Clone();
        }

        /// <summary>Called just before the object is printed; the page footer sets its page number here.</summary>
        public virtual void SaveState()
        {
        }

        /// <summary>Report files are not written by the stand-in; overrides add their values.</summary>
        public virtual void Serialize(FRWriter writer)
        {
        }

        internal virtual IEnumerable<ReportComponentBase> Children
        {
            get { yield break; }
        }

        /// <summary>Height on the printed page.</summary>
        internal virtual float PrintHeight()
        {
            return Height;
        }

        /// <summary>A copy for the prepared page; later changes of this object don't reach it.</summary>
        internal virtual ReportComponentBase Snapshot()
        {
            ReportComponentBase copy = (ReportComponentBase)MemberwiseClone();
            copy.Border = Border.Clone();
            return copy;
        }

        /// <summary>Draws the object at its own (page) position, in pixels.</summary>
        internal virtual void Draw(XGraphics g)
        {
            Border.Draw(g, Left, Top, Width, Height);
        }
    }
}
