using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Autodesk.Electrical
{
    /// <summary>
    /// TreeView that keeps its own list of selected nodes and paints them by hand. Ctrl toggles a
    /// node, Shift selects a range from an anchor, and root nodes cannot join a Ctrl or Shift
    /// selection.
    /// </summary>
    internal class MultiSelectTreeView : TreeView
    {
        protected ArrayList m_coll;
        protected TreeNode m_lastNode;
        protected TreeNode m_firstNode;
        /// <summary>
        /// Set when Shift or Ctrl goes down while a root node is the SelectedNode. It is cleared on
        /// key up once neither key is held alone. While it is set, child nodes cannot be selected
        /// and OnAfterSelect ignores selections.
        /// </summary>
        private bool parentNodeSelected;

        public MultiSelectTreeView()
        {
            m_coll = new ArrayList();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ArrayList SelectedNodes
        {
            get { return m_coll; }
            set
            {
                //Nodes are joining multi select
                
                // In case we must clear the old selection
                removePaintFromNodes();
                // Clear the old nodes
                if (!ReferenceEquals(m_coll, value))
                {
                    m_coll.Clear();
                }
                // sets a reference to the old selected nodes; none gives an empty list
                m_coll = value ?? new ArrayList();
                paintSelectedNodes();
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Equality means the key is held alone, so Ctrl+Shift counts as neither Shift nor Ctrl
            // here.
            bool bShiftKeyDown = Control.ModifierKeys == Keys.Shift;
            bool bCtrlKeyDown = Control.ModifierKeys == Keys.Control;            

            // Once a parent node has been selected with a modifier key, prevent selection of child nodes
            if ( parentNodeSelected)
            {
                // the node has a parent
                if (e.Node.Parent != null)
                {
                    // Cancel the selection
                    e.Cancel = true;
                    return;
                }
            }
            else
            {
                // shift or ctrl was pressed, and the node being clicked is a parent node
                if ((bShiftKeyDown || bCtrlKeyDown) && e.Node.Parent == null)
                {
                    // Allow only if we click on anything else than the parent node
                    e.Cancel = true;
                    return;
                }
                else if (bCtrlKeyDown && m_coll.Contains(e.Node))
                {
                    // If the control key is down and the node we are trying to select is already selected
                    // then unhilight it and remove it from the collection
                    e.Cancel = true;

                    // Unpaint the whole list while the node is still in it so its color is
                    // restored, then repaint only the nodes that remain.
                    removePaintFromNodes(); // This returns the node color to standard
                    m_coll.Remove(e.Node);
                    paintSelectedNodes();

                    return;
                }
            }

            m_lastNode = e.Node;

            // m_firstNode is the anchor for Shift ranges. Only a click without Shift moves it, so
            // repeated Shift clicks all extend from the same node.
            if (!bShiftKeyDown)
            {
                // The user has clicked a new node without pressing shift - reset the first node to the recently clicked node
                m_firstNode = e.Node;
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // Allow only valid selections
            if (parentNodeSelected == false)
            {
                bool bCtrlKeyDown = (Control.ModifierKeys == Keys.Control);
                bool bShiftKeyDown = (Control.ModifierKeys == Keys.Shift);

                if (bCtrlKeyDown)
                {
                    if (!m_coll.Contains(e.Node))
                    {
                        // If the control key is down, and the node isn't currently selected, add it to the collection
                        // and leave the selection highlight on (do nothing)
                        m_coll.Add(e.Node);
                    }
                    else
                    {
                        // If the control key is down, and the node is selected, 
                        // remove it from the collection and put its color back to normal
                        removePaintFromNodes();
                        m_coll.Remove(e.Node);
                    }

                    paintSelectedNodes();
                }
                else
                {
                    if (bShiftKeyDown)
                    {
                        // Possiblities to handle.
                        // 1) The user is selecting a node that is above the previously
                        //    selected node. Select all nodes starting from the recently
                        //    selected node, and working up the tree to the first selected node
                        //
                        // 2) The user is selecting a node that is below previously selected
                        //    nodes. Select all selected nodes starting from the first selected node
                        //    and working down
                        //
                        // 3) The user is selecting a node that is in the chain of 
                        //    previously selected nodes, in which case we just re-select all the nodes
                        //    from first to recently selected.
                        //
                        // 4) The user is selecting a a node that is neither above or below
                        //    in which case we will just select all nodes from firstnode to current node
                        //    and leave scattered selections out of the pict

                        // Init some temporary vars
                        Queue onodesToSelect = new Queue();
                        Queue onodesToDeselect = new Queue();

                        TreeNode FirstSelectedNode = m_firstNode;
                        TreeNode RecentSelectedNode = e.Node;

                        // isParent takes the ancestor first. If the anchor is not an ancestor of
                        // the clicked node, the reverse is tried and the two are swapped, so in
                        // the chain case FirstSelectedNode is the ancestor.
                        bool boChild = isParent(m_firstNode, e.Node);

                        if (!boChild)
                        {
                            boChild = isParent(RecentSelectedNode, FirstSelectedNode);

                            if (boChild)
                            {
                                // Switch the first and last nodes
                                TreeNode tmpNode = FirstSelectedNode;
                                FirstSelectedNode = RecentSelectedNode;
                                RecentSelectedNode = tmpNode;
                            }
                        }

                        if (boChild)
                        {
                            // Stopping at the ancestor's parent includes the ancestor itself, and
                            // for a root ancestor the walk ends at null. Example: anchor A and
                            // clicked node A>B>C queue C, B, A.
                            for (TreeNode ThisNode = RecentSelectedNode; ThisNode != FirstSelectedNode.Parent; ThisNode = ThisNode.Parent)
                            {
                                // If ThisNode is a parent of 
                                if (!m_coll.Contains(ThisNode))
                                {
                                    onodesToSelect.Enqueue(ThisNode);
                                }
                            }
                        }
                        else if (FirstSelectedNode.Parent == null && RecentSelectedNode.Parent == null || (FirstSelectedNode.Parent != null && FirstSelectedNode.Parent.Nodes.Contains(RecentSelectedNode)))
                        { // We might have a non-root level error with sibling nodes
                            // Siblings / Root nodes. Select all the ones between.
                            int nFirstSelectedIndex = FirstSelectedNode.Index;
                            int nLastSelectedIndex = RecentSelectedNode.Index;

                            if (nLastSelectedIndex < nFirstSelectedIndex)
                            {
                                // Switch the first and last nodes
                                TreeNode tmpNode = FirstSelectedNode;
                                FirstSelectedNode = RecentSelectedNode;
                                RecentSelectedNode = tmpNode;

                                nFirstSelectedIndex = FirstSelectedNode.Index;
                                nLastSelectedIndex = RecentSelectedNode.Index;
                            }

                            // erase any earlier hilighting
                            removePaintFromNodes();
                            // A sibling range replaces the previous selection, while the chain and
                            // fallback cases add to it.
                            m_coll.Clear();

                            TreeNode ThisNode = FirstSelectedNode;
                            for (int i = nFirstSelectedIndex; i <= nLastSelectedIndex; i++)
                            {
                                onodesToSelect.Enqueue(ThisNode);
                                ThisNode = ThisNode.NextNode;
                            }
                        }
                        else
                        {
                            // Selected node is neither above or below it, so cannot have been a shift-select
                            // Or we have a node clash...
                            if (!m_coll.Contains(FirstSelectedNode))
                            {
                                onodesToSelect.Enqueue(FirstSelectedNode);
                            }

                            if (!m_coll.Contains(RecentSelectedNode))
                            {
                                onodesToSelect.Enqueue(RecentSelectedNode);
                            }
                        }

                        // Remove any nodes marked for deselection
                        while (onodesToDeselect.Count != 0)
                        {
                            m_coll.Remove(onodesToDeselect.Dequeue());
                        }

                        // Now paint all the nodes that qualify
                        m_coll.AddRange(onodesToSelect);
                        paintSelectedNodes();
                    }
                    else
                    {
                        // only paint the node that is selected, not the others
                        // clear the collection
                        if ( m_coll != null && m_coll.Count > 0 )
                        {
                            removePaintFromNodes();
                            m_coll.Clear();
                        }

                        // The node is listed but not hand-painted, and the control's own selection
                        // highlight shows it.
                        m_coll.Add(e.Node);
                    }
                }
            }
        }

        protected bool isParent(TreeNode parentNode, TreeNode childNode)
        {
            // Start from the bottom up, since that will almost always result
            // in less iterations
            TreeNode ptnThis = childNode;

            // Init flag var
            bool boFound = false;

            // The first step moves to the parent before comparing, so a node is never its own
            // parent. A null parentNode matches once the walk passes a root, so it yields true.
            while (!boFound && ptnThis != null)
            {
                ptnThis = ptnThis.Parent;

                boFound = (ptnThis == parentNode);
            }

            return boFound;
        }

        protected void paintSelectedNodes()
        {
            foreach (TreeNode node in m_coll)
            {
                node.BackColor = SystemColors.Highlight;
                node.ForeColor = SystemColors.HighlightText;
            }
        }

        protected void removePaintFromNodes()
        {
            if (m_coll.Count == 0)
            {
                return;
            }

            // Colors go back to the tree's own BackColor and ForeColor, not to any color a node
            // had before it was selected.
            Color backColor = BackColor;
            Color foreColor = ForeColor;

            foreach (TreeNode node in m_coll)
            {
                node.BackColor = backColor;
                node.ForeColor = foreColor;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool bShiftKeyDown = Control.ModifierKeys == Keys.Shift;
            bool bCtrlKeyDown = Control.ModifierKeys == Keys.Control;            

            // A modifier pressed while a root is current locks out child nodes until the keys are
            // released.
            if ((bShiftKeyDown || bCtrlKeyDown) && (SelectedNode != null) && (SelectedNode.Parent == null))
            {
                parentNodeSelected = true;
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            bool bShiftKeyDown = (Control.ModifierKeys == Keys.Shift);
            bool bCtrlKeyDown = (Control.ModifierKeys == Keys.Control);            

            // These key events arrive only while the tree has focus.
            if (!bShiftKeyDown && !bCtrlKeyDown)
            {
                parentNodeSelected = false;
            }

            base.OnKeyUp(e);
        }

        /// <summary>
        /// Clears only this list and its highlight; TreeView.SelectedNode is left as it is.
        /// </summary>
        public void ClearSelection()
        {
            removePaintFromNodes();
            m_coll.Clear();
        }

    }
}
