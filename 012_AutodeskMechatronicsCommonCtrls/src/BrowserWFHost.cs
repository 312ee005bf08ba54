using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// The WinForms control that a palette hosts: it holds the WPF browser, filling the control.
    /// </summary>
    public class BrowserWFHost : UserControl
    {
        private readonly ElementHost _host;
        private readonly Browser _browser;

        public BrowserWFHost()
        {
            _browser = new Browser();
            _host = new ElementHost();
            _host.Dock = DockStyle.Fill;
            _host.Child = _browser;
            Controls.Add(_host);
        }

        public Browser Browser
        {
            get { return _browser; }
        }
    }
}
