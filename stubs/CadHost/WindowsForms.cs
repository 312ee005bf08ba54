// Stand-in for the CAD host's WinForms helpers (Autodesk.Windows.Forms): the scaling that a
// control's ScaleControl override calls for what WinForms leaves unscaled.
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Windows.Forms
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Scales the image size of the tool strips in the control (not in its user controls,
        /// which scale their own) by the factor.
        /// </summary>
        public static void OnScaleControl(this Control control, SizeF factor)
        {
            foreach (Control child in control.Controls)
            {
                if (child is ToolStrip strip)
                    strip.ImageScalingSize = Size.Round(new SizeF(strip.ImageScalingSize.Width * factor.Width, strip.ImageScalingSize.Height * factor.Height));
                else if (!(child is UserControl))
                    child.OnScaleControl(factor);
            }
        }
    }
}
