using System.Windows;

namespace Autodesk.Electrical.ReportPrinting
{
    /// <summary>
    /// Page size and margins in device-independent units, with fixed default margins set by the
    /// constructor.
    /// </summary>
    public class PageLayout
    {
        public PageLayout(double height, double width)
        {
            PageHeight = height;
            PageWidth = width;
            // default margins are 50 units left and right and 40 units top and bottom
            Margin = new Thickness(50, 40, 50, 40);
        }

        public double PageHeight { get; private set; }
        public double PageWidth { get; private set; }
        public Thickness Margin { get; private set; }

        /// <summary>
        /// Returns the actual usable height of the page after removing margins
        /// </summary>
        public double PrintAreaHeight {
            // Margins come off both edges, so with the defaults a page 1056 high gives 1056 - 40 -
            // 40 = 976.
            get { return PageHeight - Margin.Top - Margin.Bottom; }
        }
        /// <summary>
        /// Returns the actual usable width of the page after removing margins
        /// </summary>
        public double PrintAreaWidth {
            // For example, a width of 816 with 50-unit side margins gives 816 - 50 - 50 = 716.
            get { return PageWidth - Margin.Left - Margin.Right; }
        }
    }
}
