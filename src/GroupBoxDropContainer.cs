using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace VisControls
{
    ///<summary>Container for a number of GroupBoxDrop elements</summary>
    public class GroupBoxDropContainer : UserControl
    {
        /// <summary>
        /// Running total of the heights of visible drops; it is the Top at which the next added
        /// drop is placed.
        /// </summary>
        private int mSumHeights = 0;
        private System.ComponentModel.IContainer components;

        public GroupBoxDropContainer()
        {
            InitializeComponent();
        }

        ///<summary>Adds drop menu element to container</summary>
        ///<param name="box">Drop-down element</param>
        public void AddDrop(GroupBoxDrop box)
        {
            // New drops take the full client width; later container resizes are propagated in the
            // SizeChanged handler.
            box.Width = ClientSize.Width;
            box.DropStateChanged += Box_DropStateChanged;
            // Hiding or showing a drop must also close or open the gap it leaves, so visibility
            // changes reuse the relayout handler.
            box.VisibleChanged += Box_DropStateChanged;
            Controls.Add(box);
            box.Top = mSumHeights;
            mSumHeights += box.Height;
        }

        ///<summary>Returns drop-down element by its index in container</summary>
        ///<param name="i">Drop index</param>
        public GroupBoxDrop GetDrop(int i)
        {
            // Assumes every child control is a GroupBoxDrop; any other child makes this cast
            // throw.
            return (GroupBoxDrop)Controls[i];
        }

        ///<summary>Removes drop-down element from container</summary>
        ///<param name="i">Drop-down element index</param>
        public void RemoveDrop(int i)
        {
            GroupBoxDrop box = GetDrop(i);
            box.DropStateChanged -= Box_DropStateChanged;
            box.VisibleChanged -= Box_DropStateChanged;
            Controls.RemoveAt(i);
            // Relayout with null arguments so the drops below the removed one move up.
            Box_DropStateChanged(this, null);
        }

        ///<summary>Number of drop-down elements</summary>
        public int DropCount
        {
            get { return Controls.Count; }
        }

        ///<summary>Updates elements' locations whenever a drop-element is opened or closed or hidden or made visible</summary>
        ///<param name="sender">Event sender</param>
        ///<param name="e">Event arguments</param>
        private void Box_DropStateChanged(object sender, EventArgs e)
        {
            // Full restack from zero in child order; hidden drops take no space, so a 27 and a 130
            // high visible pair land at 0 and 27.
            mSumHeights = 0;
            foreach (GroupBoxDrop box in Controls)
            {
                if (box.Visible)
                {
                    box.Top = mSumHeights;
                    mSumHeights += box.Height;
                }
            }
        }

        private void GroupBoxDropContainer_SizeChanged(object sender, EventArgs e)
        {
            foreach (GroupBoxDrop box in Controls)
            {
                box.Width = ClientSize.Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GroupBoxDropContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GroupBoxDropContainer";
            this.Size = new System.Drawing.Size(100, 529);
            this.SizeChanged += new System.EventHandler(this.GroupBoxDropContainer_SizeChanged);
            this.ResumeLayout(false);

        }
    
    }
}
