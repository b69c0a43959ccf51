/*
 * Builds a collapsible panel: a checkbox drawn as a flat button toggles between showing one
 * content control and shrinking to a header strip. Toggling sets Height in
 * OpenButton_CheckedChanged; the resulting SizeChanged resizes the border group box and shows or
 * hides the content, and then DropStateChanged is raised so a parent can re-stack its panels. The
 * button starts checked, so a new panel is open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace VisControls
{
    /// <summary>Drop-Down element that has one element in it and a title button to open and close it</summary>
    public class GroupBoxDrop : UserControl
    {
        Control mContent;
        private System.ComponentModel.IContainer components;
        private GroupBox Border;
        private CheckBox OpenButton;
        private EventHandler DropStateChangedEvent;

        ///<summary>Drop-down content</summary>
        public Control Content
        {
            get { return mContent; }
        }

        ///<summary>Drop-down title</summary>
        public string Title
        {
            get { return OpenButton.Text; }
            set { OpenButton.Text = value; }
        }

        ///<summary>Open/Closed state</summary>
        public bool DropState
        {
            get
            {
                return OpenButton.Checked;
            }

            set
            {
                if (value != OpenButton.Checked)
                {
                    // Changing Checked runs OpenButton_CheckedChanged, which raises
                    // DropStateChanged.
                    OpenButton.Checked = value;
                }
            }
        }

        ///<summary>Constructor</summary>
        ///<param name="content">drop-down content</param>
        ///<param name="title">drop-down title</param>
        public GroupBoxDrop(Control content, string title)
        {
            mContent = content;
            InitializeComponent();
            OpenButton.Text = title;
            // Content sits under the 23-pixel button placed at y=1; the open height adds 30, so
            // content 100 pixels high gives a 130-pixel panel.
            mContent.Top = 25;
            mContent.Left = 3;
            mContent.Parent = this;
            Height = mContent.Height + 30;
            // The content is added after Border, which places it lower in the z-order, so Border
            // is sent back to keep the group box from covering it.
            Border.SendToBack();
        }

        private void GroupBoxDrop_SizeChanged(object sender, EventArgs e)
        {
            OpenButton.Width = Width - 14;
            Border.Width = Width;
            if (DropState)
            {
                // Open: the border covers the full height and frames the content.
                Border.Height = Height;
                mContent.Visible = true;
            }
            else
            {
                // Closed: at the closed height of 27 the border is 21 pixels high and frames only
                // the button.
                Border.Height = Height - 6;
                mContent.Visible = false;
            }
        }

        ///<summary>Open and close the drop-down menu</summary>
        private void OpenButton_CheckedChanged(object sender, EventArgs e)
        {
            if (OpenButton.Checked)
            {
                Height = mContent.Height + 30;
            }
            else
            {
                // 27 pixels keeps just the title button strip visible.
                Height = 27;
            }
            // Raised after Height has changed, so handlers that re-stack panels read the new
            // height.
            if (DropStateChangedEvent != null)
            {
                DropStateChangedEvent(this, new EventArgs());
            }
        }

        ///<summary>Occurs whenever the drop-down menu is opened or closed</summary>
        public event EventHandler DropStateChanged
        {
            add
            {
                lock (this)
                {
                    DropStateChangedEvent += value;
                }
            }

            remove
            {
                lock (this)
                {
                    DropStateChangedEvent -= value;
                }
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
            this.Border = new System.Windows.Forms.GroupBox();
            this.OpenButton = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // Border
            // 
            this.Border.Location = new System.Drawing.Point(0, 0);
            this.Border.Name = "Border";
            this.Border.Size = new System.Drawing.Size(285, 228);
            this.Border.TabIndex = 0;
            this.Border.TabStop = false;
            // 
            // OpenButton
            // 
            this.OpenButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.OpenButton.Checked = true;
            this.OpenButton.CheckState = System.Windows.Forms.CheckState.Checked;
            this.OpenButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.OpenButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.OpenButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.OpenButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.OpenButton.Location = new System.Drawing.Point(7, 1);
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.Size = new System.Drawing.Size(235, 23);
            this.OpenButton.TabIndex = 0;
            this.OpenButton.Text = "Title";
            this.OpenButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.OpenButton.UseVisualStyleBackColor = true;
            this.OpenButton.CheckedChanged += new System.EventHandler(this.OpenButton_CheckedChanged);
            // 
            // GroupBoxDrop
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.OpenButton);
            this.Controls.Add(this.Border);
            this.Name = "GroupBoxDrop";
            this.Size = new System.Drawing.Size(306, 269);
            this.SizeChanged += new System.EventHandler(this.GroupBoxDrop_SizeChanged);
            this.ResumeLayout(false);

        }
    }
}
