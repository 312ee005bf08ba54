/*
 * Holds a report's title, subtitles, column headers, rows of cell text and footers, and turns them
 * into a WPF FlowDocument for printing. BuildReport lays everything out as one table whose page
 * size and padding come from ReportLayout, so the layout should be set before it is called;
 * otherwise the default zero-sized layout is used. Rows are appended in a fixed order: title,
 * subtitles, header row, data rows, then footers, with blank spacer rows after the subtitles and
 * before the footers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Autodesk.Electrical.ReportPrinting
{
    public class Report
    {
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public List<string> SubTitles
        {
            get { return _subTitles; }
            set { _subTitles = value; }
        }
        public List<string> Footers
        {
            get { return _footers; }
            set { _footers = value; }
        }
        public List<string> ColumnHeaders
        {
            get { return _columnHeaders; }
            set { _columnHeaders = value; }
        }
        public List<List<string>> ReportData
        {
            get { return _data; }
            set { _data = value; }
        }
        public PageLayout ReportLayout
        {
            get { return _pageLayout; }
            set { _pageLayout = value; }
        }

        private string _title;
        /// <summary>
        /// The lists start empty so BuildReport's Count checks work without setup; because
        /// BuildReport reads Count on each list, a null assigned through a setter would throw
        /// there.
        /// </summary>
        private List<string> _subTitles = new List<string>();
        private List<string> _footers = new List<string>();
        private List<string> _columnHeaders = new List<string>();
        private List<List<string>> _data = new List<List<string>>();
        /// <summary>
        /// Zero height and width with the default margins until a caller replaces it through
        /// ReportLayout.
        /// </summary>
        private PageLayout _pageLayout = new PageLayout(0, 0);



        public Report() { }

        public FlowDocument BuildReport()
        {
            FlowDocument doc = new FlowDocument();
            doc.ColumnGap = 0;

            // feed height and width of the page layout to the FlowDocument
            doc.PagePadding = _pageLayout.Margin;
            doc.PageHeight = _pageLayout.PageHeight;
            doc.PageWidth = _pageLayout.PageWidth;
            // Setting the column width to the full page width keeps the flow content in a single
            // column rather than splitting it across several page columns.
            doc.ColumnWidth = _pageLayout.PageWidth;

            // data table
            Table dataTable = new Table();
            doc.Blocks.Add(dataTable);
            dataTable.CellSpacing = 10;
            dataTable.Background = Brushes.White;
            dataTable.BorderThickness = new Thickness(1);
            dataTable.BorderBrush = Brushes.Black;

            // add columns and create formatting for use
            int colCount = ColumnHeaders.Count > 0 ? ColumnHeaders.Count : 1;
            // At least one column is created even without headers, so the title's ColumnSpan has a
            // column to span; with 3 headers the table gets 3 columns.
            for (int i = 0; i < colCount; i++)
            {
                dataTable.Columns.Add(new TableColumn());
            }
            dataTable.RowGroups.Add(new TableRowGroup());

            // add title
            dataTable.RowGroups[0].Rows.Add(new TableRow());
            var currRow = dataTable.RowGroups[0].Rows[0];
            currRow.FontSize = 18;
            currRow.FontWeight = FontWeights.Bold;
            currRow.Cells.Add(new TableCell(new Paragraph(new Run(Title))));
            currRow.Cells[0].ColumnSpan = colCount;
            // currRowCount is the index the next added row will have, so it must rise after every
            // Rows.Add or the following lookups fetch the wrong row.
            int currRowCount = 1;

            // add subtitles
            if (SubTitles.Count > 0)
            {
                foreach (string subTitle in SubTitles)
                {
                    dataTable.RowGroups[0].Rows.Add(new TableRow());
                    currRow = dataTable.RowGroups[0].Rows[currRowCount];
                    currRow.FontSize = 12;
                    currRow.Cells.Add(new TableCell(new Paragraph(new Run(subTitle))));
                    currRow.Cells[0].ColumnSpan = colCount;
                    currRowCount++;
                }
                // Empty spacer row between the subtitles and the headers; for a title and two
                // subtitles it takes index 3, leaving the header row at index 4.
                dataTable.RowGroups[0].Rows.Add(new TableRow());
                currRowCount++;
            }
            
            // add column headers
            if (ColumnHeaders.Count > 0)
            {
                dataTable.RowGroups[0].Rows.Add(new TableRow());
                currRow = dataTable.RowGroups[0].Rows[currRowCount];
                currRow.FontSize = 12;
                currRow.FontWeight = FontWeights.Bold;
                currRow.Background = Brushes.LightGray;
                // One cell per header, in list order, matching the column count.
                foreach (string header in ColumnHeaders)
                {
                    currRow.Cells.Add(new TableCell(new Paragraph(new Run(header))));
                }
                currRowCount++;
            }

            // add each row of data
            if (ReportData.Count > 0)
            {
                foreach (List<string> data in ReportData)
                {
                    // add new row and configure for regular text
                    dataTable.RowGroups[0].Rows.Add(new TableRow());
                    currRow = dataTable.RowGroups[0].Rows[currRowCount];
                    currRow.FontSize = 12;
                    currRow.FontWeight = FontWeights.Normal;

                    // add each cell in the row
                    foreach (string cellData in data)
                    {
                        currRow.Cells.Add(new TableCell(new Paragraph(new Run(cellData))));
                    }
                    currRowCount++;
                }
            }

            // add footers
            if (Footers.Count > 0)
            {
                // Empty spacer row ahead of the footer lines; it gets no styling.
                dataTable.RowGroups[0].Rows.Add(new TableRow());
                currRow = dataTable.RowGroups[0].Rows[currRowCount];
                currRowCount++;
                foreach (string footer in Footers)
                {
                    dataTable.RowGroups[0].Rows.Add(new TableRow());
                    currRow = dataTable.RowGroups[0].Rows[currRowCount];
                    currRow.FontSize = 10;
                    currRow.FontWeight = FontWeights.Thin;
                    currRow.FontStyle = FontStyles.Italic;
                    currRow.Cells.Add(new TableCell(new Paragraph(new Run(footer))));
                    // Each footer spans every column, like the title and subtitles.
                    currRow.Cells[0].ColumnSpan = colCount > 1 ? colCount : 1;
                    currRowCount++;
                }
            }

            return doc;
        }
    }
}
