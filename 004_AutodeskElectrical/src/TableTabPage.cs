/*
 * A TabPage that hosts a NavigatorDGVUserControl docked to fill the page. Both constructors create
 * and add the control; the string one also passes the tab caption to the base.
 */
using System.ComponentModel;
using System.Drawing;

namespace Autodesk.Electrical
{
    using System.Windows.Forms;
    public class TableTabPage: TabPage
    {
        private NavigatorDGVUserControl gridView;
        
        public TableTabPage()
        {
            gridView = new NavigatorDGVUserControl();
            this.Controls.Add(gridView);

            gridView.Dock = System.Windows.Forms.DockStyle.Fill;
        }
        public TableTabPage(string tabName):base(tabName)
        {
            gridView = new NavigatorDGVUserControl();
            this.Controls.Add(gridView);

            gridView.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
        public NavigatorDGVUserControl GridView
        {
            // Only replaces the field; the control added in the constructor stays in Controls, and
            // the new one is not added or docked.
            set
            {
                gridView = value;
            }
            get
            {
                return gridView;
            }
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TableTabPage
            // 
            this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.ResumeLayout(false);
            

        }
    }
}
