/*
 * Shows live vibration signals of one machine from a SCADA server and saves the machine's
 * inspection to disk. The connection fields on the top panel go into a cloned settings object in
 * ApplyFields, which raises SignalViewConfigChanged only when one of them differs. Connect applies
 * the fields, opens an SCADAController, fills the checked list with one entry per vibro channel
 * and draws the checked entries. m_Controller is the shared connection state: when it is null the
 * control is disconnected, RequestWaves does nothing and SaveInspection throws. Every server
 * action started by a button or the timer runs through Report, which shows the outcome or the
 * error in the status line and turns auto-request off on failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;
using Label = System.Windows.Forms.Label;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_SignalView
{
    /// <summary>
    /// The signals of one machine: connects to the server, lists the channels of the machine's
    /// vibro points, requests their waves (again every AutoRequestPeriodSec while auto-request is
    /// on) and draws them, and saves the machine's inspection into the inspections folder.
    /// </summary>
    public class SignalViewControl : UserControl
    {
        /// <summary>
        /// Placeholders are {0} server name, {1} shop ID, {2} the inspection's own time as
        /// yyyyMMdd_HHmmss and {3} machine number; saving again with the same inspection time
        /// overwrites the earlier file.
        /// </summary>
        private const string INSPECTION_FILE_NAME_FORMAT = "insp-{0}#{1}_{2:yyyyMMdd_HHmmss}_{3}.dat";

        /// <summary>
        /// Carries the settings object that ApplyFields has just made current.
        /// </summary>
        public class SignalViewConfigEventArgs : EventArgs
        {
            public SignalViewConfigEventArgs(SignalViewConfig changedConfig)
            {
                ChangedConfig = changedConfig;
            }

            public SignalViewConfig ChangedConfig { get; private set; }
        }

        /// <summary>
        /// Raised from ApplyFields with the new settings object, and only when one of the five
        /// panel fields changed.
        /// </summary>
        public event EventHandler<SignalViewConfigEventArgs> SignalViewConfigChanged;

        public SignalViewControl(SignalViewConfig config)
        {
            Config = config;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            // Each field is enabled only when its flag is set in ChangeableFieldFlags; a disabled
            // field keeps the configured value, so ApplyFields writes that value back unchanged.
            m_Server = AddField(panel, "Server:", new TextBox { Text = config.ConnectionServerName, Width = 120 }, SignalViewConfig.ChangeableFields.Server);
            // The maximum given to each number box keeps the later casts in ApplyFields within
            // ushort and uint range.
            m_Port = AddField(panel, "Port:", NumberBox(config.ConnectionServerPort, ushort.MaxValue), SignalViewConfig.ChangeableFields.Port);
            m_ShopID = AddField(panel, "Shop:", NumberBox(config.ShopID, uint.MaxValue), SignalViewConfig.ChangeableFields.ShopID);
            m_MachineNum = AddField(panel, "Machine:", NumberBox(config.MachineNum, uint.MaxValue), SignalViewConfig.ChangeableFields.MachineNum);
            m_AutoConnect = AddField(panel, null, new CheckBox { Text = "Connect at start", Checked = config.AutoConnectMode, AutoSize = true }, SignalViewConfig.ChangeableFields.ConnectionMode);
            // Only this field is applied at once; the server, port, shop and machine are taken in
            // only when Connect runs.
            m_AutoConnect.CheckedChanged += delegate { ApplyFields(); };
            // One button toggles the connection: a null controller means disconnected, so a click
            // connects, otherwise it disconnects.
            m_Connect = AddButton(panel, "Connect", delegate { if (m_Controller == null) Connect(); else Disconnect(); });
            AddButton(panel, "Request", delegate { RequestWaves(); });
            m_AutoRequest = new CheckBox { Text = "Auto request every " + config.AutoRequestPeriodSec + " s", AutoSize = true };
            // The timer runs only while this box is checked and the period is positive; unchecking
            // the box, which Disconnect and a failed Report also do, stops it.
            m_AutoRequest.CheckedChanged += delegate { m_Timer.Enabled = m_AutoRequest.Checked && config.AutoRequestPeriodSec > 0; };
            panel.Controls.Add(m_AutoRequest);
            // An error thrown by SaveInspection, such as not being connected, ends in Report's
            // message instead of escaping the click handler.
            AddButton(panel, "Save inspection", delegate { Report(() => "Saved " + SaveInspection()); });
            m_Status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            panel.Controls.Add(m_Status);

            m_Signals = new CheckedListBox { Dock = DockStyle.Left, Width = 220, CheckOnClick = true };
            Chart = new ZedGraphControl { Dock = DockStyle.Fill };
            Chart.GraphPane.Title.IsVisible = false;
            Chart.GraphPane.XAxis.Title.Text = "Time, ms";
            Chart.GraphPane.YAxis.Title.Text = "Value";
            Controls.Add(Chart);
            // Docking lays out the last added control first, so the panel takes the top edge, the
            // list takes the left of what remains and the chart fills the rest.
            Controls.Add(m_Signals);
            Controls.Add(panel);

            // The interval is fixed here from the period; Math.Max keeps it at least one second
            // because a zero Interval is rejected, and a period of zero or less never enables the
            // timer.
            m_Timer = new Timer { Interval = Math.Max(1, config.AutoRequestPeriodSec) * 1000 };
            m_Timer.Tick += delegate { RequestWaves(); };
        }

        public SignalViewConfig Config { get; private set; }
        public ZedGraphControl Chart { get; private set; }
        /// <summary>
        /// True between a successful Connect and the next Disconnect.
        /// </summary>
        public bool Connected { get { return m_Controller != null; } }

        /// <summary>
        /// Takes the connection fields into the settings (raising SignalViewConfigChanged when
        /// they differ), connects, lists the signals and requests their waves.
        /// </summary>
        public void Connect()
        {
            // Applied before connecting so the controller uses the values now shown in the panel.
            ApplyFields();
            Report(delegate
            {
                var controller = new SCADAController(CultureInfo.CurrentUICulture);
                // Connect reports failure through its return value, so the controller is disposed
                // and the error rethrown here for Report to show; m_Controller stays null.
                Exception error = controller.Connect(Config.ConnectionServerName, Config.ConnectionServerPort);
                if (error != null)
                {
                    controller.Dispose();
                    throw error;
                }
                m_Controller = controller;
                m_Connect.Text = "Disconnect";
                ListSignals();
                // Auto-request starts again on each connect when a period is set, and checking the
                // box starts the timer.
                m_AutoRequest.Checked = Config.AutoRequestPeriodSec > 0;
                RequestWaves();
                return "Connected to " + Config.ConnectionServerName;
            });
        }

        public void Disconnect()
        {
            // Unchecked first so the timer stops even when the control is already disconnected.
            m_AutoRequest.Checked = false;
            if (m_Controller == null)
                return;
            m_Controller.Disconnect();
            m_Controller.Dispose();
            m_Controller = null;
            m_Connect.Text = "Connect";
            m_Status.Text = "Disconnected";
        }

        /// <summary>
        /// Requests the wave of each checked signal and draws them.
        /// </summary>
        public void RequestWaves()
        {
            if (m_Controller == null)
                return;
            Report(delegate
            {
                GraphPane pane = Chart.GraphPane;
                pane.CurveList.Clear();
                int colour = 0;
                // Each checked signal is requested in turn, and its reply is awaited before the
                // next request; a reply may hold several waves, and each becomes its own curve.
                foreach (Signal signal in m_Signals.CheckedItems)
                {
                    var receiver = new AsyncOpResult<Orbit>();
                    m_Controller.RequestChannelWave(Config.ShopID, Config.MachineNum, signal.PointNum, signal.Direction, receiver);
                    foreach (Orbit wave in receiver.Wait())
                        pane.AddCurve(signal.ToString(), WavePoints(wave, signal.Direction), s_Colours[colour++ % s_Colours.Length], SymbolType.None);
                }
                Chart.AxisChange();
                Chart.Invalidate();
                return string.Format("{0} waves at {1:T}", pane.CurveList.Count, DateTime.Now);
            });
        }

        /// <summary>
        /// Requests the machine's inspection from the server and writes it into the inspections
        /// folder; returns the file's path.
        /// </summary>
        public string SaveInspection()
        {
            if (m_Controller == null)
                throw new InvalidOperationException("Not connected.");
            var receiver = new AsyncOpResult<KeyValuePair<DateTime, byte[]>>();
            m_Controller.RequestMachineInspection(Config.ShopID, Config.MachineNum, receiver);
            // Only the last result delivered is kept; with no result at all, Last throws, and
            // Report shows that error when the call came from the button.
            KeyValuePair<DateTime, byte[]> inspection = receiver.Wait().Last();
            // Creates the folder when it is missing; an existing folder is left as it is.
            Directory.CreateDirectory(Config.InspectionFilesFolder);
            string fileName = Path.Combine(Config.InspectionFilesFolder, string.Format(INSPECTION_FILE_NAME_FORMAT,
                                           Config.ConnectionServerName, Config.ShopID, inspection.Key, Config.MachineNum));
            File.WriteAllBytes(fileName, inspection.Value);
            return fileName;
        }

        /// <summary>
        /// X is the sample's time in milliseconds, 1000 · i / SampleFrequency, so at 2000 samples
        /// per second sample 500 lands at 250 ms; Y is the value for the requested direction.
        /// </summary>
        private static PointPairList WavePoints(Orbit wave, DirectionTypes direction)
        {
            IList<float> values = wave.Waves[direction];
            var points = new PointPairList();
            for (int i = 0; i < values.Count; i++)
                points.Add(1000.0 * i / wave.SampleFrequency, values[i]);
            return points;
        }

        /// <summary>
        /// Walks the machine's elements, then each element's vibro points, then each point's
        /// channels, adding one entry per channel. A MaxServerSignalCount of zero or less means no
        /// limit; a limit of 3 with 5 channels lists the first 3. Only the first entry is checked,
        /// so a fresh connect draws a single wave.
        /// </summary>
        private void ListSignals()
        {
            m_Signals.Items.Clear();
            foreach (Sdko2MachineElementDO element in m_Controller.GetMachineElements(Config.ShopID, Config.MachineNum))
                foreach (Sdko2VibroPointDO point in m_Controller.GetElementVibroPoints(Config.ShopID, Config.MachineNum, element.LogicNumber))
                    foreach (Sdko2VibroChannelDO channel in point.Channels)
                        if (Config.MaxServerSignalCount <= 0 || m_Signals.Items.Count < Config.MaxServerSignalCount)
                            m_Signals.Items.Add(new Signal(point, channel), m_Signals.Items.Count == 0);
        }

        private void ApplyFields()
        {
            // Works on a clone so Config is replaced only when a field differs, and the
            // replacement is the object the event hands out.
            SignalViewConfig changed = Config.Clone();
            changed.ConnectionServerName = m_Server.Text;
            changed.ConnectionServerPort = (ushort)m_Port.Value;
            changed.ShopID = (uint)m_ShopID.Value;
            changed.MachineNum = (uint)m_MachineNum.Value;
            changed.AutoConnectMode = m_AutoConnect.Checked;
            // When all five fields are unchanged there is no new settings object and no event.
            if (changed.ConnectionServerName == Config.ConnectionServerName && changed.ConnectionServerPort == Config.ConnectionServerPort &&
                changed.ShopID == Config.ShopID && changed.MachineNum == Config.MachineNum && changed.AutoConnectMode == Config.AutoConnectMode)
                return;
            Config = changed;
            if (SignalViewConfigChanged != null)
                SignalViewConfigChanged(this, new SignalViewConfigEventArgs(changed));
        }

        /// <summary>
        /// Runs a server action and shows its outcome in the status line; an error is shown in a
        /// message.
        /// </summary>
        private void Report(Func<string> action)
        {
            // Everything the action throws is caught here, whether it comes from the server or
            // from the code around the call.
            try
            {
                m_Status.Text = action();
            }
            catch (Exception error)
            {
                // Auto-request is turned off so a failing server does not raise the same message
                // every period.
                m_AutoRequest.Checked = false;
                m_Status.Text = error.Message;
                MessageForm.Show(FindForm(), error.Message, MessageType.Error, error);
            }
        }

        private T AddField<T>(FlowLayoutPanel panel, string label, T field, SignalViewConfig.ChangeableFields flag) where T : Control
        {
            if (label != null)
                panel.Controls.Add(new Label { Text = label, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            // Flags are tested bitwise, so several fields can be changeable at the same time.
            field.Enabled = (Config.ChangeableFieldFlags & flag) != 0;
            panel.Controls.Add(field);
            return field;
        }

        private static Button AddButton(FlowLayoutPanel panel, string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            panel.Controls.Add(button);
            return button;
        }

        private static NumericUpDown NumberBox(decimal value, decimal maximum)
        {
            return new NumericUpDown { Maximum = maximum, Value = value, Width = 70 };
        }

        /// <summary>
        /// One channel of a vibro point: its text serves as both the list entry and the curve
        /// label, and PointNum with Direction address the wave request.
        /// </summary>
        private class Signal
        {
            public Signal(Sdko2VibroPointDO point, Sdko2VibroChannelDO channel)
            {
                PointNum = point.LogicNumber;
                Direction = channel.Direction;
                m_Text = point.Description + ", " + channel.Description;
            }

            public uint PointNum { get; private set; }
            public DirectionTypes Direction { get; private set; }
            public override string ToString() { return m_Text; }
            private readonly string m_Text;
        }

        /// <summary>
        /// Curve colours, used in turn by RequestWaves.
        /// </summary>
        private static readonly Color[] s_Colours = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal };

        private readonly TextBox m_Server;
        private readonly NumericUpDown m_Port;
        private readonly NumericUpDown m_ShopID;
        private readonly NumericUpDown m_MachineNum;
        private readonly CheckBox m_AutoConnect;
        private readonly Button m_Connect;
        private readonly CheckBox m_AutoRequest;
        private readonly Label m_Status;
        private readonly CheckedListBox m_Signals;
        private readonly Timer m_Timer;
        /// <summary>
        /// The open connection; it is null while disconnected and decides both Connected and the
        /// toggle button's action.
        /// </summary>
        private SCADAController m_Controller;
    }
}
