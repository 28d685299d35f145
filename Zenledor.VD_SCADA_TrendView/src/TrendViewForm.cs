/*
 * Draws the trends of one parameter family of a chosen machine between two picked times. Choosing
 * a machine refills the family list, choosing a family draws, and the Show button redraws. Every
 * draw writes the machine and family into the user properties, and the constructor reads them back
 * when no machine or family is passed in. The range is cut to MaxRange before reading, and
 * subclasses add buttons through AddButton while the status label stays last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;
using Label = System.Windows.Forms.Label;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_CliSrvCommon;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_TrendView
{
    /// <summary>
    /// A window that shows the trends of one parameter family of a shop's machine over a time
    /// range of at most MaxRange. The window's bounds are kept in the view properties, the last
    /// machine and family in the user properties.
    /// </summary>
    public class TrendViewForm : Form
    {
        /// <summary>
        /// Passed to GetTrends as the point count of each request.
        /// </summary>
        private const int POINT_COUNT = 1000;
        private const string BOUNDS_PROPERTY = "Bounds";
        private const string MACHINE_PROPERTY = "MachineNum";
        private const string FAMILY_PROPERTY = "FamilyID";

        public TrendViewForm(ISdko2Config config, ICfgService cfgService, ITrends trendSrc, ITndViewEvents sink,
                             IPropertiesStorage viewPropsStorage, IPropertiesStorage userPropsStorage, uint shopID,
                             uint machineID, FamilyTypes familyType, uint familyID, TimeSpan maxRange)
        {
            m_Config = config;
            m_TrendSrc = trendSrc;
            m_Sink = sink;
            // The view properties hold the window bounds, and the user properties hold the last
            // machine and family.
            m_ViewProps = viewPropsStorage.GetPropertySets();
            m_UserProps = userPropsStorage.GetPropertySets();
            ShopID = shopID;
            MaxRange = maxRange;

            Text = "Trends, shop " + shopID;
            Size = new Size(1000, 650);
            Chart = new ZedGraphControl { Dock = DockStyle.Fill };
            Chart.GraphPane.Title.IsVisible = false;
            Chart.GraphPane.XAxis.Type = AxisType.Date;
            Chart.GraphPane.XAxis.Title.Text = "Time";
            Chart.GraphPane.YAxis.Title.Text = "Value";
            // WrapContents lets the tools wrap onto more rows when the window is narrow.
            ToolPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = true };
            Controls.Add(Chart);
            // Added after the chart, so docking gives the panel the top edge and the chart the
            // rest.
            Controls.Add(ToolPanel);

            m_Machines = AddComboBox("Machine:", 220);
            m_Families = AddComboBox("Family:", 220);
            m_From = AddTimePicker("From:");
            m_To = AddTimePicker("To:");
            // Added while m_Status is still null, so AddButton does not move the status label for
            // this button.
            AddButton("Show", delegate { ShowTrends(); });
            m_Status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            ToolPanel.Controls.Add(m_Status);

            // The default range is the last MaxRange up to now.
            DateTime now = DateTime.Now;
            m_To.Value = now;
            m_From.Value = now - maxRange;

            // Zero means no machine was given, so the stored one is used; a missing or bad stored
            // value leaves 0, which matches only a machine numbered 0.
            if (machineID == 0)
                uint.TryParse(m_UserProps.ReadProperties(MACHINE_PROPERTY), out machineID);
            // uint.MaxValue means no family was given. TryParse sets 0 on failure, so the value is
            // put back to uint.MaxValue to keep meaning none rather than family 0.
            if (familyID == uint.MaxValue && !uint.TryParse(m_UserProps.ReadProperties(FAMILY_PROPERTY), out familyID))
                familyID = uint.MaxValue;
            m_FamilyID = familyID;
            // The handlers are attached before the machine is selected, so the selection below
            // runs FillFamilies, which selects the family and so draws.
            m_Families.SelectedIndexChanged += delegate { ShowTrends(); };
            m_Machines.SelectedIndexChanged += delegate { FillFamilies(); };
            foreach (Sdko2MachineDO machine in cfgService.Machines)
                m_Machines.Items.Add(new Item<Sdko2MachineDO>(machine, machine.LogicNumber + " " + machine.Description));
            // With no matching machine nothing is selected and the window opens empty.
            m_Machines.SelectedItem = m_Machines.Items.Cast<Item<Sdko2MachineDO>>().FirstOrDefault(item => item.Value.LogicNumber == machineID);

            // Bounds are applied last; without stored bounds, the size set above and the default
            // position stay.
            string bounds = m_ViewProps.ReadProperties(BOUNDS_PROPERTY);
            if (bounds != null)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString(bounds);
            }
        }

        public uint ShopID { get; private set; }
        public TimeSpan MaxRange { get; private set; }
        public ZedGraphControl Chart { get; private set; }
        protected FlowLayoutPanel ToolPanel { get; private set; }
        protected ITrends TrendSource { get { return m_TrendSrc; } }
        /// <summary>
        /// Subclasses report their errors through the same sink.
        /// </summary>
        protected ITndViewEvents Sink { get { return m_Sink; } }

        public Sdko2MachineDO SelectedMachine
        {
            // Null while nothing is selected.
            get { var item = m_Machines.SelectedItem as Item<Sdko2MachineDO>; return item == null ? null : item.Value; }
        }

        public Sdko2FamilyDO SelectedFamily
        {
            get { var item = m_Families.SelectedItem as Item<Sdko2FamilyDO>; return item == null ? null : item.Value; }
        }

        /// <summary>
        /// Reads and writes go straight to the pickers, so setting RangeFrom moves the From picker.
        /// </summary>
        public DateTime RangeFrom { get { return m_From.Value; } set { m_From.Value = value; } }
        public DateTime RangeTo { get { return m_To.Value; } set { m_To.Value = value; } }

        /// <summary>
        /// Reads the trends of the chosen family over the chosen range, shortened to MaxRange at
        /// its start, and draws one curve per parameter.
        /// </summary>
        public void ShowTrends()
        {
            Sdko2MachineDO machine = SelectedMachine;
            Sdko2FamilyDO family = SelectedFamily;
            GraphPane pane = Chart.GraphPane;
            // Cleared first, so an early return or a failed read leaves an empty or partial chart
            // rather than the previous one.
            pane.CurveList.Clear();
            if (machine == null || family == null)
            {
                m_Status.Text = string.Empty;
                Chart.Invalidate();
                return;
            }
            // Stored before reading, so the choice is remembered even when the read fails.
            m_UserProps.WriteProperties(MACHINE_PROPERTY, machine.LogicNumber.ToString());
            m_UserProps.WriteProperties(FAMILY_PROPERTY, family.ID.ToString());
            // Only the start moves: To at 12:00, From two days earlier and a MaxRange of 24 h give
            // From at 12:00 the day before.
            if (RangeTo - RangeFrom > MaxRange)
                RangeFrom = RangeTo - MaxRange;
            try
            {
                Tag1[] tags = family.Parameters.ToArray();
                // Descriptions are keyed by tag ID; ToDictionary throws on a repeated tag ID, and
                // the catch passes that error to the sink.
                var descriptions = m_Config.GetParameters(ShopID, machine.LogicNumber, tags).ToDictionary(p => p.Tag.TagID);
                // The pickers hold local time, and the server is asked in UTC.
                Trends trends = m_TrendSrc.GetTrends(ShopID, machine.LogicNumber, tags, RangeFrom.ToUniversalTime(), RangeTo.ToUniversalTime(), POINT_COUNT, 0, 0);
                int colour = 0;
                foreach (Tag1 tag in tags)
                {
                    Sdko2ParameterDO parameter;
                    // A tag without a described parameter is labelled with its text ID.
                    string label = descriptions.TryGetValue(tag.TagID, out parameter) ? parameter.Description : tag.TagTextID;
                    // Each tag gets one curve, even when it has no points, and the colours cycle
                    // over eight entries.
                    pane.AddCurve(label, TrendPoints(trends, tag), s_Colours[colour++ % s_Colours.Length], SymbolType.None);
                }
                // The status is set only on success; after an error it keeps its former text.
                m_Status.Text = string.Format("{0}: {1:g} - {2:g}", family.Description, RangeFrom, RangeTo);
            }
            catch (Exception error)
            {
                // Errors go to the sink, and the axes are still recomputed below for the curves
                // already added.
                m_Sink.OnError(error);
            }
            Chart.AxisChange();
            Chart.Invalidate();
        }

        private static PointPairList TrendPoints(Trends trends, Tag1 tag)
        {
            var points = new PointPairList();
            RawTrendBaseDO trend;
            // Only continuous trends give points; a missing tag or another trend type yields an
            // empty list.
            var continuous = trends.TagTrends.TryGetValue(tag.TagID, out trend) ? trend as ContinuousRawTrendDO : null;
            if (continuous != null)
                for (int i = 0; i < continuous.Times.Count; i++)
                    points.Add(new XDate(DateTime.FromFileTimeUtc(continuous.Times[i]).ToLocalTime()), continuous.Values[i]);
            return points;
        }

        protected Button AddButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            ToolPanel.Controls.Add(button);
            // Keeps the status label last, after any button a subclass adds; the null check covers
            // buttons added before the label exists.
            if (m_Status != null)
                ToolPanel.Controls.SetChildIndex(m_Status, ToolPanel.Controls.Count - 1);
            return button;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // RestoreBounds is stored while the window is minimized or maximized, so the
            // normal-state bounds are kept.
            m_ViewProps.WriteProperties(BOUNDS_PROPERTY, new RectangleConverter().ConvertToInvariantString(WindowState == FormWindowState.Normal ? Bounds : RestoreBounds));
            base.OnFormClosing(e);
        }

        private void FillFamilies()
        {
            // The current family's ID is kept before clearing, so a new machine that has a family
            // with the same ID gets it selected again.
            if (SelectedFamily != null)
                m_FamilyID = SelectedFamily.ID;
            m_Families.Items.Clear();
            Sdko2MachineDO machine = SelectedMachine;
            if (machine != null && machine.MachineModel != null && machine.MachineModel.Families != null)
                foreach (Sdko2FamilyDO family in machine.MachineModel.Families)
                    m_Families.Items.Add(new Item<Sdko2FamilyDO>(family, family.Description));
            // Selecting the match raises SelectedIndexChanged, which draws.
            m_Families.SelectedItem = m_Families.Items.Cast<Item<Sdko2FamilyDO>>().FirstOrDefault(item => item.Value.ID == m_FamilyID);
            // When nothing matches, no family selection draws, so ShowTrends runs here to clear
            // the former machine's chart and status.
            if (m_Families.SelectedItem == null)
                ShowTrends();
        }

        private ComboBox AddComboBox(string label, int width)
        {
            ToolPanel.Controls.Add(new Label { Text = label, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = width };
            ToolPanel.Controls.Add(comboBox);
            return comboBox;
        }

        private DateTimePicker AddTimePicker(string label)
        {
            ToolPanel.Controls.Add(new Label { Text = label, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            // The picker shows minutes, while Value keeps the full time it was given.
            var picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm", Width = 140 };
            ToolPanel.Controls.Add(picker);
            return picker;
        }

        /// <summary>
        /// Pairs a domain object with its combo box text; ToString supplies that text.
        /// </summary>
        private class Item<T>
        {
            public Item(T value, string text)
            {
                Value = value;
                m_Text = text;
            }

            public T Value { get; private set; }
            public override string ToString() { return m_Text; }
            private readonly string m_Text;
        }

        /// <summary>
        /// Curve colours, used in turn by ShowTrends.
        /// </summary>
        private static readonly Color[] s_Colours = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Brown, Color.Teal, Color.Black };

        private readonly ISdko2Config m_Config;
        private readonly ITrends m_TrendSrc;
        private readonly ITndViewEvents m_Sink;
        private readonly IPropertySets m_ViewProps;
        private readonly IPropertySets m_UserProps;
        private readonly ComboBox m_Machines;
        private readonly ComboBox m_Families;
        private readonly DateTimePicker m_From;
        private readonly DateTimePicker m_To;
        private readonly Label m_Status;
        /// <summary>
        /// The family ID to select when the family list is refilled; it is uint.MaxValue when no
        /// family is known.
        /// </summary>
        private uint m_FamilyID;
    }
}
