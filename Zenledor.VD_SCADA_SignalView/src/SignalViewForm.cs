/*
 * Hosts the signal view in a window and restores the window's bounds from a property set named
 * after the form's type, writing them back on closing. The window connects on first showing when
 * the settings ask for it, and disconnects before it closes. The settings-changed event is passed
 * straight through to the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenledor.VD_SCADA_CliSrvCommon;
using Zenledor.VD_SCADA_CommonGUI;

namespace Zenledor.VD_SCADA_SignalView
{
    /// <summary>
    /// The signal viewer's main window: the signal view of one machine; the window's bounds are
    /// kept in the properties storage.
    /// </summary>
    public class SignalViewForm : Form
    {
        private const string BOUNDS_PROPERTY = "Bounds";

        public SignalViewForm(SignalViewConfig config, IPropertySetsPermanentStorage propertiesStorage)
        {
            m_Properties = propertiesStorage.GetPropertySetStorage(GetType().Name).GetPropertySets();
            Text = "Signal viewer";
            Size = new Size(1000, 650);
            // With no stored bounds, the default size and start position stay.
            string bounds = m_Properties.ReadProperties(BOUNDS_PROPERTY);
            if (bounds != null)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString(bounds);
            }
            SignalView = new SignalViewControl(config) { Dock = DockStyle.Fill };
            Controls.Add(SignalView);
        }

        public SignalViewControl SignalView { get; private set; }

        public event EventHandler<SignalViewControl.SignalViewConfigEventArgs> SignalViewConfigChanged
        {
            add { SignalView.SignalViewConfigChanged += value; }
            remove { SignalView.SignalViewConfigChanged -= value; }
        }

        /// <summary>
        /// Connecting waits until the window is shown, so the status and any error message appear
        /// over a visible window.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (SignalView.Config.AutoConnectMode)
                SignalView.Connect();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // RestoreBounds is stored while the window is minimized or maximized, so its
            // normal-state size returns next time.
            m_Properties.WriteProperties(BOUNDS_PROPERTY, new RectangleConverter().ConvertToInvariantString(WindowState == FormWindowState.Normal ? Bounds : RestoreBounds));
            SignalView.Disconnect();
            base.OnFormClosing(e);
        }

        private readonly IPropertySets m_Properties;
    }
}
