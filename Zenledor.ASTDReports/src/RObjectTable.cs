/*
 * TableObject whose column widths follow relative ratios against the width of its parent data
 * band.
 */
using FastReport;
using FastReport.Table;
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
    class RObjectTable : TableObject
    {
        private float m_TotalColumnsWidthRatio;
        private float[] m_ColumnsWidthRatio;
        public RObjectTable()
        {
        }


        /// <summary>
        /// Setting the ratios stores their sum and resizes the columns at once, so the table must
        /// already sit in a DataBand and have its columns.
        /// </summary>
        public float[] ColumnsWidthRatio
        {
            get { return m_ColumnsWidthRatio; }
            set 
            {
                m_ColumnsWidthRatio = value;
                m_TotalColumnsWidthRatio = 0;
                foreach (float val in m_ColumnsWidthRatio)
                {
                    float d = (float) val;
                    m_TotalColumnsWidthRatio += d;
                }
                AlignColumnsWidth();
                
            }
        }

        public void AlignColumnsWidth()
        {
            DataBand parent = (DataBand)(object)Parent;
            for (int i = 0; i < Columns.Count; i++)
            {
                // Each width share is ratio over total. With ratios 25, 20, 15, 20, band width 700
                // and Left 0, column 0 gets 700 * 25 / 80 = 218.75.
                Columns[i].Width = (parent.Width - Left) * (ColumnsWidthRatio[i]/m_TotalColumnsWidthRatio);
            }
        }
    }
}
