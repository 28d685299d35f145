/*
 * Builds a modal message window in code: an icon chosen by the message type, the text, an OK
 * button and, when details are given, a hidden text box that a second button shows and hides. Each
 * public Show creates the form, shows it modally and disposes it, and the array overload first
 * joins its lines with newlines.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenledor.VD_SCADA_CommonGUI
{
    public enum MessageType
    {
        Information,
        Error,
    }

    /// <summary>
    /// A modal message box: an icon by message type, the text, and for details (an exception) a
    /// button that shows them.
    /// </summary>
    public class MessageForm : Form
    {
        public static DialogResult Show(IWin32Window owner, string text, MessageType type, object details = null)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // frees it after the result is returned.
            using (var form = new MessageForm(text, type, details))
                return form.ShowDialog(owner);
        }

        public static DialogResult Show(IWin32Window owner, string[] lines, MessageType type, object details = null)
        {
            return Show(owner, string.Join(Environment.NewLine, lines), type, details);
        }

        private MessageForm(string text, MessageType type, object details)
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            // With GrowAndShrink the window follows the layout, so it grows when the details box
            // is shown and shrinks when it is hidden.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10) };
            // Any type other than Error gets the Information icon.
            Icon icon = type == MessageType.Error ? SystemIcons.Error : SystemIcons.Information;
            layout.Controls.Add(new PictureBox { Image = icon.ToBitmap(), Size = icon.Size }, 0, 0);
            // A width limit of 700 with height 0 wraps long text at 700 pixels and leaves the
            // height unbounded.
            layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(700, 0) }, 1, 0);

            // Right-to-left flow puts the first button added, OK, at the right edge, with Details
            // to its left.
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            if (details != null)
            {
                var detailsBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                                               Text = details.ToString(), Size = new Size(700, 200), Visible = false };
                var detailsButton = new Button { Text = "Details >>", AutoSize = true };
                detailsButton.Click += delegate { detailsBox.Visible = !detailsBox.Visible; };
                buttons.Controls.Add(detailsButton);
                // The details go in row 2, below the buttons in row 1, and span both columns.
                layout.Controls.Add(detailsBox, 0, 2);
                layout.SetColumnSpan(detailsBox, 2);
            }
            layout.Controls.Add(buttons, 0, 1);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
        }
    }
}
