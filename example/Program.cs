using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using VisControls;

namespace VisControlsExample
{
    ///<summary>Shows the library in use: drops, a camera, a transfer function, a swap chain and a screenshot</summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : "screenshot.png";

            Form form = new Form { Text = "VisControls example", Width = 320, Height = 380 };
            GroupBoxDropContainer container = new GroupBoxDropContainer { Dock = DockStyle.Fill };
            form.Controls.Add(container);
            Panel modes = new Panel { Height = 75 };
            foreach (string mode in new[] { "Surface", "Volume", "Points" })
            {
                modes.Controls.Add(new GlowingRadioButton { Text = mode, Top = modes.Controls.Count * 25, Checked = modes.Controls.Count == 0 });
            }
            Panel view = new Panel { Width = 280, Height = 200 };
            container.AddDrop(new GroupBoxDrop(modes, "Mode"));
            container.AddDrop(new GroupBoxDrop(view, "View"));

            PresentParameters pp = new PresentParameters { EnableAutoDepthStencil = true, AutoDepthStencilFormat = DepthFormat.D16 };
            Device device = new Device(0, DeviceType.Hardware, view, CreateFlags.SoftwareVertexProcessing, pp);

            Camera camera = new Camera();
            camera.Position = new Vector3(0, 2, -5);
            camera.lookAt(new Vector3(0, 0, 0), new Vector3(0, 1, 0));
            camera.perspectiveProj(view.Width, view.Height, 1, 100);

            Transfer2D transfer = new Transfer2D();
            transfer.AddPoint(0, 0xFF000040);
            transfer.AddPoint(0.5f, 0xFF2080C0);
            transfer.AddPoint(1, 0xFFFFFFFF);
            Texture lookup = new Texture(device, 256, 1, 1, 0, Format.A8R8G8B8, Pool.SystemMemory);
            transfer.WriteToTexture(lookup);
            Color color = Color.FromArgb((int)transfer.GetValue(0.4f));

            VisSwapChain chain = new VisSwapChain(device, new PresentParameters { BackBufferWidth = view.Width, BackBufferHeight = view.Height, DeviceWindow = view });
            ScreenshotRenderer.DoRendering render = delegate { device.Clear(ClearFlags.Target, color, 1, 0); };
            chain.Begin();
            render(null);
            chain.End();
            view.Paint += delegate { chain.Present(); };

            ScreenshotRenderer.SaveSreenshot(device, view.Width, view.Height, file, render, null);
            Console.WriteLine("Camera at ({0}, {1}, {2})", camera.Position.X, camera.Position.Y, camera.Position.Z);
            Console.WriteLine("Wrote " + Path.GetFullPath(file));

            Application.Run(form);
            chain.Dispose();
        }
    }
}
