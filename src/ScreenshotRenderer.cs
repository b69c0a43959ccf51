using System;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

namespace VisControls
{
    ///<summary>Makes fully detailed screenshot with arbitrary resolution</summary>
    public class ScreenshotRenderer
    {
        public delegate void DoRendering(object userinfo);

        ///<summary>Saves screenshot as PNG</summary>
        ///<param name="dv">Direct3D device</param>
        ///<param name="width">Screenshot width</param>
        ///<param name="height">Screenshot height</param>
        ///<param name="filename">File name with .png extension</param>
        ///<param name="renderfunc">Render function</param>
        ///<param name="userinfo">Custom parameters</param>
        public static void SaveSreenshot(Device dv, int width, int height, string filename, DoRendering renderfunc, object userinfo)
        {
            //just in case
            dv.BeginScene();

            //create render target and depth buffer
            Surface s_rt = dv.CreateRenderTarget(width, height, Format.A8R8G8B8, MultiSampleType.None, 0, false);
            // The depth buffer must be at least as big as the render target, so it is created with
            // the same size rather than reusing the current one.
            Surface s_depth = dv.CreateDepthStencilSurface(width, height, DepthFormat.D24X8, MultiSampleType.None, 0, false);

            //back up current render target and depth buffer
            Surface s_restore = dv.GetRenderTarget(0);
            // Reading the depth surface can throw when none is set; null is then restored, leaving
            // no depth buffer.
            Surface s_depthrestore = null;
            try
            {
                s_depthrestore = dv.DepthStencilSurface;
            }
            catch { }

            try
            {
                try
                {
                    //change i. e. 0-level render target and depth buffer
                    dv.SetRenderTarget(0, s_rt);
                    dv.DepthStencilSurface = s_depth;

                    //call rendering function
                    renderfunc(userinfo);
                }
                finally
                {
                    //restore render target and depth buffer
                    dv.SetRenderTarget(0, s_restore);
                    // The targets are restored before saving so the device is back in its previous
                    // state even if rendering or saving fails.
                    dv.DepthStencilSurface = s_depthrestore;

                    //finish scene
                    dv.EndScene();
                }

                //save to file
                SurfaceLoader.Save(filename, ImageFileFormat.Png, s_rt);
            }
            catch (Direct3DXException e)
            {
                // Errors are only shown to the user; nothing is thrown, so the caller cannot tell
                // that the file was not written.
                MessageBox.Show(e.ErrorString);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            //clean up
            s_rt.Dispose();
            s_restore.Dispose();
            if (s_depthrestore != null) s_depthrestore.Dispose();
            s_depth.Dispose();
        }
    }
}
