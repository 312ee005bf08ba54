/*
 * TabControl subclass whose tabs carry a small close mark near their right edge. OnMouseMove draws
 * the mark on the tab under the pointer, black when the pointer is on the mark and silver
 * otherwise. OnMouseClick raises OnClose when the left button hits a mark, or whenever the middle
 * button is clicked. Both use the same mark rectangle, sized from m_scaleFactor, which
 * ScaleControl keeps current. Handlers get a CloseEventArgs with the selected tab's index, and
 * lookup helpers find tabs by their exact text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.Electrical
{
    public class CustomTabControl : TabControl
    {
        /// <summary>
        /// Signature of OnClose handlers.
        /// </summary>
        public delegate void OnHeaderCloseDelegate(object sender, CloseEventArgs e);

        public event OnHeaderCloseDelegate OnClose;

        /// <summary>
        /// Last factor passed to ScaleControl, starting at 1.0 by 1.0, so the mark is 8 by 8 pixels
        /// until the control is scaled.
        /// </summary>
        private SizeF m_scaleFactor = new SizeF(1.0f, 1.0f);

        #region Constructor&Destructor

        public CustomTabControl()
		{

		}
        #endregion

        #region public function

        /// <summary>
        /// get the tab by the name.
        /// </summary>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public Boolean tabNameExist(string tabName)
        {
            // Uses string.Equals, so the match is ordinal and case-sensitive, and the first match
            // ends the search.
            for(int i = 0; i < this.TabCount; i++)
            {
                if(this.TabPages[i].Text.Equals(tabName))
                    return true;
            }
            return false;
        }

        public TableTabPage getTab(string name)
        {
            for (int i = 0; i < this.TabCount; i++)
            {
                // Every page must be a TableTabPage or the cast throws. Returns the first page
                // whose Text equals name, or null.
                if (((TableTabPage)this.TabPages[i]).Text.Equals(name))
                {
                    return (TableTabPage)this.TabPages[i];
                }
            }
            return null;
        }

        #endregion

        #region event function

        /// <summary>
        /// when mouse move over the 'x'.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Marks are painted straight onto the surface through CreateGraphics, not in a paint
            // handler, so any later repaint erases them until the pointer moves again.
            using(Graphics gfx = this.CreateGraphics())
            {
                for (int i = 0; i < TabCount; i++)
                {
                    Point p = new Point(e.X, e.Y);
                    // Both rect and xRect need to be scaled with the rest of the Tab Rect
                    RectangleF rect = this.GetTabRect(i);
                    // Mark rectangle: 15 units left of the tab's right edge, 8 units from the top
                    // of the control, 8 by 8, each unit scaled. A tab at X=100 with width 80 at
                    // factor 1.0 gives a box at (165,8) sized 8x8.
                    RectangleF xRect = new RectangleF(rect.X + rect.Width - (int)(15 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height), (int)(8 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height));
                    // Only the tab under the pointer gets a mark drawn; other tabs are left as
                    // they are.
                    if (rect.Contains(p))
                    {
                        // Each object that has a IDisposable implementation should be disposed once we are done with them,so we don't take up resources.
                        if (xRect.Contains(p))
                        {
                            // Two diagonals form the cross. The pen width also scales, so factor
                            // 1.5 gives a 3-pixel pen.
                            using (Pen pen = new Pen(Color.Black, (int)(2 * m_scaleFactor.Width)))
                            {
                                gfx.DrawLine(pen, xRect.X, xRect.Y, xRect.X + (int)(8 * m_scaleFactor.Width), xRect.Y + (int)(8 * m_scaleFactor.Height));
                                gfx.DrawLine(pen, xRect.X, xRect.Y + (int)(8 * m_scaleFactor.Height), xRect.X + (int)(8 * m_scaleFactor.Height), xRect.Y);
                            }
                        }
                        else
                        {
                            using (Pen pen = new Pen(Color.Silver, (int)(2 * m_scaleFactor.Width)))
                            {
                                gfx.DrawLine(pen, xRect.X, xRect.Y, xRect.X + (int)(8 * m_scaleFactor.Width), xRect.Y + (int)(8 * m_scaleFactor.Height));
                                gfx.DrawLine(pen, xRect.X, xRect.Y + (int)(8 * m_scaleFactor.Height), xRect.X + (int)(8 * m_scaleFactor.Width), xRect.Y);
                            }

                        }

                    }
                }
            }
            
        }

        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            // Kept so the close mark in OnMouseMove and OnMouseClick grows with the control; at
            // factor 2.0 the 8-unit box becomes 16.
            m_scaleFactor = new SizeF(factor.Width, factor.Height);
            base.ScaleControl(factor, specified);
        }

        /// <summary>
        /// when clicked the 'x'.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                for (int i = 0; i < TabCount; i++)
                {
                    RectangleF rect = this.GetTabRect(i);
                    // Rebuilds the same rectangle as OnMouseMove, so the clickable area matches
                    // the drawn mark.
                    rect = new RectangleF(rect.X + rect.Width - (int)(15 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height), (int)(8 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height));

                    Point p = new Point(e.X, e.Y);
                    if(rect.Contains(p))
                    {
                        if (OnClose != null)
                        {
                            // The event carries SelectedIndex, and the loop goes on checking the
                            // remaining tabs after raising it.
                            OnClose(this, new CloseEventArgs(this.SelectedIndex));
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // A middle click anywhere on the control requests closing the selected tab,
                // wherever the pointer is.
                if (OnClose != null)
                {
                    this.OnClose(this, new CloseEventArgs(this.SelectedIndex));
                }
            }
        }

        /// <summary>
        /// forceresh the tab to avoid some bugs.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTabIndexChanged(EventArgs e)
        {
            // Refresh invalidates and repaints at once, which also clears marks drawn in
            // OnMouseMove.
            this.Refresh();
        }
        #endregion
    }

    /// <summary>
    /// Event data for OnClose: the index of the tab to close and a cancel flag that handlers can
    /// set.
    /// </summary>
    public class CloseEventArgs : EventArgs
    {
        private bool bIsCancel;
        private int nTabIndex = -1;

        #region Constructor&Destructor

        public CloseEventArgs(int nTabIndex)
        {
            this.nTabIndex = nTabIndex;
        }
        #endregion

        #region property
        public int TabIndex
        {
            get
            {
                return this.nTabIndex;
            }
        }

        /// <summary>
        /// Starts false and is read or written only through this property.
        /// </summary>
        public bool BIsCancel
        {
            get
            {
                return bIsCancel;
            }
            set
            {
                bIsCancel = value;
            }
        }
        #endregion
    }
}
