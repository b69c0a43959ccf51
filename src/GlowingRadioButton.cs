using System;
using System.Windows.Forms;
using System.Drawing;

namespace VisControls
{
    ///<summary>Radio button which glows whenever it is switched on</summary>
    public class GlowingRadioButton:RadioButton
    {
        /// <summary>
        /// Colour to return to when unchecked; captured on each check unless the glow colour is
        /// already showing.
        /// </summary>
        private Color mBackColorRestore = SystemColors.Control;
        private Color mGlowColor = Color.Yellow;

        ///<summary>Constructor</summary>
        public GlowingRadioButton()
        {
        }

        ///<summary>Color to glow as</summary>
        public Color GlowColor
        {
            get { return mGlowColor; }
            // Recolours at once only while checked; otherwise the new colour applies at the next
            // check.
            set { mGlowColor = value; if (Checked) BackColor = value; }
        }

        ///<summary>React to change of checked state (changes color)</summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (Checked)
            {
                // Keeps a back colour that is already the glow colour from being saved as the
                // restore colour.
                if (BackColor != mGlowColor)
                {
                    mBackColorRestore = BackColor;
                }
                BackColor = mGlowColor;
            }
            else
            {
                BackColor = mBackColorRestore;
            }
        }
    }
}
