/*
 * Stand-in for the third-party PopupControl library, which no registry serves: a drop-down that
 * hosts the control it is given, shows it under another control, and raises Closed when it goes.
 */
namespace PopupControl
{
    using System.Drawing;
    using System.Windows.Forms;

    public class Popup : ToolStripDropDown
    {
        private readonly ToolStripControlHost _host;

        public Popup(Control content)
        {
            AutoSize = false;
            Padding = Padding.Empty;
            _host = new ToolStripControlHost(content) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
            Items.Add(_host);
            Size = content.Size;
        }

        /// <summary>
        /// Shows the popup under the given control, the hosted control filling its width.
        /// </summary>
        public void Show(Control control)
        {
            Height = _host.Control.Height;
            _host.Size = new Size(Width, Height);
            Show(control, new Point(0, control.Height));
        }
    }
}
