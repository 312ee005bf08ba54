/*
 * Shows the print dialog and, when the user confirms, sizes the report to the printer's printable
 * area, builds its document and prints it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.Electrical.ReportPrinting
{
    public class Printing
    {
        public Printing() { }

        public bool Print(Report rpt)
        {
            PrintDialog printDlg = new PrintDialog();
            if (printDlg.ShowDialog().GetValueOrDefault())
            {
                // ReportLayout must be set before BuildReport, because BuildReport reads it for
                // the page size.
                PageLayout pageLayout = new PageLayout(printDlg.PrintableAreaHeight, printDlg.PrintableAreaWidth);
                rpt.ReportLayout = pageLayout;
                FlowDocument doc = rpt.BuildReport();
                printDlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, "Report");
            }
            return true;
        }
    }
}
