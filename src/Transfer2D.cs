/*
 * Maps a density in the range 0 to 1 to an A8R8G8B8 color by linear interpolation between control
 * points. Points live in two parallel lists, densities and colors, kept sorted by density and
 * sharing indices, so every insert or removal touches both lists at the same index. GetValue
 * interpolates a single density on demand, while WriteToTexture fills level 0 of a texture with
 * the same kind of ramp, one 32-bit value per texel across the level's width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace VisControls
{
    /// <summary>1 dimensional transfer function</summary>
    [Serializable]
    public class Transfer2D
    {
        private List<float> mDensities = new List<float>(5);
        private List<uint> mColors = new List<uint>(5);

        public Transfer2D()
        {
        }

        public int ElementCount
        {
            get { return mColors.Count; }
        }

        ///<summary>Adds point with individual color at specific density</summary>
        ///<param name="density">Density ranging from 0 to 1</param>
        ///<param name="color">Color values in A8R8G8B8</param>
        public int AddPoint(float density, uint color)
        {
            int i = 0;
            for (; i < mDensities.Count; i++)
            {
                // The insert goes before the first larger density, so equal densities keep the
                // order in which they were added.
                if (mDensities[i] > density) break;
            }

            // Clamping after the search keeps the order: 1.5 is searched as past every point and
            // stored as 1 at the end, and -0.5 goes to index 0 and is stored as 0.
            mDensities.Insert(i, Math.Min(Math.Max(density, 0), 1));
            mColors.Insert(i, color);
            return i;
        }

        ///<summary>Removes point with specific index</summary>
        ///<param name="index">Index of the point to remove</param>
        public void RemovePoint(int index)
        {
            mDensities.RemoveAt(index);
            mColors.RemoveAt(index);
        }

        ///<summary>Get color at specific index</summary>
        ///<param name="index">Index</param>
        public uint GetColor(int index)
        {
            return mColors[index];
        }

        ///<summary>Get density at specific index</summary>
        ///<param name="index">Index</param>
        public float GetDensity(int index)
        {
            return mDensities[index];
        }

        ///<summary>Gets color for a given density</summary>
        ///<param name="density">Density</param>
        ///<returns>Color</returns>
        public uint GetValue(float density)
        {
            // No points gives 0, which is fully transparent black; a single point gives a constant
            // color.
            if (mDensities.Count == 0) return 0;
            if (mDensities.Count == 1) return mColors[0];

            int i = 0;
            for (; i < mDensities.Count; i++)
            {
                if (mDensities[i] > density) break;
            }
            int i0;
            // Below the first point i0 and i are both 0, so dd is 0, off is 0 and the first color
            // is returned.
            if (i == 0) i0 = 0;
            else i0 = i - 1;
            // Above the last point i is pulled back to the last index, which equals i0, so the
            // last color is returned unchanged.
            if (i >= mDensities.Count) i = mDensities.Count - 1;

            float d0 = mDensities[i0];
            float d1 = mDensities[i];
            float dd = d1 - d0;
            // With points at 0.2 and 0.6, density 0.3 gives i0=0, i=1 and off=(0.3-0.2)/0.4=0.25.
            float off = (dd == 0) ? 0 : (density - d0) / dd;

            uint c0 = mColors[i0];
            uint c1 = mColors[i];

            // Each byte is shifted out, masked and blended as a float; the channel difference is
            // signed, so a darker c1 lowers the value, and the cast truncates, e.g. 0 to 255 at
            // off 0.5 gives 127.
            uint z = (uint)(((float)(((c0 >> 0) & 0xff)) + (((c1 >> 0) & 0xff) - (int)((c0 >> 0) & 0xff)) * off));
            uint y = (uint)(((float)(((c0 >> 8) & 0xff)) + (((c1 >> 8) & 0xff) - (int)((c0 >> 8) & 0xff)) * off));
            uint x = (uint)(((float)(((c0 >> 16) & 0xff)) + (((c1 >> 16) & 0xff) - (int)((c0 >> 16) & 0xff)) * off));
            uint w = (uint)(((float)(((c0 >> 24) & 0xff)) + (((c1 >> 24) & 0xff) - (int)((c0 >> 24) & 0xff)) * off));
            return (w << 24 | x << 16 | y << 8 | z);
        }

        ///<summary>Draws itself onto a given texture</summary>
        ///<param name="tex">Texture to draw on</param>
        public void WriteToTexture(Texture tex)
        {
            GraphicsStream gs = tex.LockRectangle(0, LockFlags.None);
            BinaryWriter writer = new BinaryWriter(gs);

            int i = 0;
            int iPrev = 0;
            int iPrevEnd = 0;
            // The number of texels written is the width of level 0.
            int ElemCount = tex.GetLevelDescription(0).Width;

            float RecentDensity = 0;
            uint RecentColor = 0;
            uint Color = 0;

            // The pass past the last point (op equals Count) fills the rest of the texture; there
            // Color is unchanged and equals RecentColor, so the tail takes the last point's color.
            for (int op = 0; op <= mDensities.Count; op++)
            {
                if (op < mDensities.Count)
                {
                    RecentDensity = mDensities[op];
                    Color = mColors[op];
                    // A point's density picks its texel, e.g. 0.5 on a 256-wide texture gives
                    // texel 128.
                    iPrev = (int)(ElemCount * RecentDensity);
                }
                else
                {
                    iPrev = ElemCount;
                }

                // Each segment runs from the previous point's texel to this one's, blending from
                // RecentColor to Color; RecentColor starts at 0, so texels before the first point
                // fade in from transparent black.
                int SubPixCount = iPrev - iPrevEnd;
                // When two points map to the same texel, SubPixCount is 0 and the loop does not
                // run, so the division below is never by zero.
                for (; i < iPrev; i++)
                {
                    //interpolation, ugly, but fast

                    float subpix = ((float)(i - iPrevEnd)) / (float)SubPixCount;

                    uint z = (uint)(((float)(((RecentColor >> 0) & 0xff)) + (((Color >> 0) & 0xff) - (int)((RecentColor >> 0) & 0xff)) * subpix));
                    uint y = (uint)(((float)(((RecentColor >> 8) & 0xff)) + (((Color >> 8) & 0xff) - (int)((RecentColor >> 8) & 0xff)) * subpix));
                    uint x = (uint)(((float)(((RecentColor >> 16) & 0xff)) + (((Color >> 16) & 0xff) - (int)((RecentColor >> 16) & 0xff)) * subpix));
                    uint w = (uint)(((float)(((RecentColor >> 24) & 0xff)) + (((Color >> 24) & 0xff) - (int)((RecentColor >> 24) & 0xff)) * subpix));

                    uint Output = (w << 24 | x << 16 | y << 8 | z);

                    writer.Write(Output);
                }

                iPrevEnd = iPrev;
                RecentColor = Color;
            }

            tex.UnlockRectangle(0);
        }
    }
}
