using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using VisControls;
using Xunit;

namespace VisControls.Tests
{
    public class DirectXTests
    {
        private readonly Device mDevice = Helpers.MakeDevice();

        private static uint[] Read(GraphicsStream stream, int count)
        {
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            return Enumerable.Range(0, count).Select(i => reader.ReadUInt32()).ToArray();
        }

        [Fact]
        public void Transfer2DWritesOneRow()
        {
            var transfer = new Transfer2D();
            transfer.AddPoint(0, 0xFF000000);
            transfer.AddPoint(1, 0xFFFFFFFF);
            var texture = new Texture(mDevice, 8, 1, 1, 0, Format.A8R8G8B8, Pool.SystemMemory);
            transfer.WriteToTexture(texture);
            uint[] expected = { 0xFF000000, 0xFF1F1F1F, 0xFF3F3F3F, 0xFF5F5F5F, 0xFF7F7F7F, 0xFF9F9F9F, 0xFFBFBFBF, 0xFFDFDFDF };
            Assert.Equal(expected, Enumerable.Range(0, 8).Select(i => Helpers.Texel(texture.GetSurfaceLevel(0), i)));
        }

        [Fact]
        public void OffscreenRTKeepsItsPictureInSystemMemory()
        {
            Surface target = mDevice.GetRenderTarget(0);
            Surface depth = mDevice.DepthStencilSurface;
            var rt = new OffscreenRT(mDevice, 4, 2, Format.A8R8G8B8, true, true, true);
            rt.StartRender();
            mDevice.Clear(ClearFlags.Target, Color.Red, 1, 0);
            rt.EndRender();
            Assert.All(Read(rt.GetLockedData(), 8), texel => Assert.Equal(0xFFFF0000, texel));
            Assert.Same(target, mDevice.GetRenderTarget(0));
            Assert.Same(depth, mDevice.DepthStencilSurface);
            Assert.Equal(0u, Helpers.Texel(target, 0));

            var writer = new BinaryWriter(rt.GetLockedData());
            writer.Seek(0, SeekOrigin.Begin);
            for (uint i = 0; i < 8; i++) writer.Write(i);
            rt.UpdateGPUSurface();
            Texture gpu = rt.GetGPUSurface();
            mDevice.Reset(Helpers.Parameters(16, 16));
            Assert.NotSame(gpu, rt.GetGPUSurface());
            new BinaryWriter(rt.GetLockedData()).Write(0xFFFFFFFF);
            rt.UpdateOffscreenSurface();
            Assert.Equal(Enumerable.Range(0, 8).Select(i => (uint)i), Read(rt.GetLockedData(), 8));

            rt.SetSize(8, 2);
            Assert.Equal(8, rt.GetXl());
            Assert.Equal(8, rt.GetGPUSurface().GetLevelDescription(0).Width);
            Assert.Equal(64, rt.GetLockedData().Length);

            gpu = rt.GetGPUSurface();
            rt.Dispose();
            Assert.Null(rt.GetLockedData());
            mDevice.Reset(Helpers.Parameters(16, 16));
            Assert.Same(gpu, rt.GetGPUSurface());
        }

        [Fact]
        public void OffscreenRTLocksOnlyWhenAsked()
        {
            var rt = new OffscreenRT(mDevice, 2, 2, Format.A8R8G8B8, false, false, false);
            Assert.Null(rt.GetLockedData());
            rt.StartRender();
            mDevice.Clear(ClearFlags.Target, Color.Blue, 1, 0);
            rt.EndRender();
            Assert.All(Read(rt.Lock(), 4), texel => Assert.Equal(0u, texel));
            rt.Unlock();
            Assert.Null(rt.GetLockedData());
            rt.UpdateOffscreenSurface();
            Assert.Null(rt.GetLockedData());
            Assert.All(Read(rt.Lock(), 4), texel => Assert.Equal(0xFF0000FF, texel));

            mDevice.Reset(Helpers.Parameters(16, 16));
            rt.UpdateOffscreenSurface();
            Assert.All(Read(rt.Lock(), 4), texel => Assert.Equal(0u, texel));
        }

        [Fact]
        public void ScreenshotOfAnySize()
        {
            Surface target = mDevice.GetRenderTarget(0);
            Surface depth = mDevice.DepthStencilSurface;
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            ScreenshotRenderer.SaveSreenshot(mDevice, 64, 32, file, info => mDevice.Clear(ClearFlags.Target, (Color)info, 1, 0), Color.Green);
            using (var picture = new Bitmap(file))
            {
                Assert.Equal(new Size(64, 32), picture.Size);
                Assert.Equal(Color.Green.ToArgb(), picture.GetPixel(63, 31).ToArgb());
            }
            File.Delete(file);
            Assert.Same(target, mDevice.GetRenderTarget(0));
            Assert.Same(depth, mDevice.DepthStencilSurface);
            Assert.Equal(0u, Helpers.Texel(target, 0));

            using (var timer = new Timer { Interval = 100, Enabled = true })
            {
                timer.Tick += delegate { foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToArray()) box.Close(); };
                ScreenshotRenderer.SaveSreenshot(mDevice, 8, 8, file, info => { throw new System.InvalidOperationException(); }, null);
            }
            Assert.False(File.Exists(file));
            Assert.Same(target, mDevice.GetRenderTarget(0));
            Assert.Same(depth, mDevice.DepthStencilSurface);
        }

        [Fact]
        public void SwapChainTakesRenderingAndResets()
        {
            Surface target = mDevice.GetRenderTarget(0);
            Surface depth = mDevice.DepthStencilSurface;
            using (var form = new Form())
            {
                form.Show();
                PresentParameters parameters = Helpers.Parameters(32, 16);
                parameters.DeviceWindow = form;
                var chain = new VisSwapChain(mDevice, parameters);
                chain.Begin();
                Assert.NotSame(depth, mDevice.DepthStencilSurface);
                mDevice.Clear(ClearFlags.Target, Color.Blue, 1, 0);
                chain.End();
                chain.Present();
                Surface back = chain.SwapChain.GetBackBuffer(0, BackBufferType.Mono);
                Assert.Equal(32 * 16 * 4, back.Texels.Length);
                Assert.Equal(0xFF0000FF, Helpers.Texel(back, 32 * 16 - 1));
                Assert.Same(target, mDevice.GetRenderTarget(0));
                Assert.Same(depth, mDevice.DepthStencilSurface);
                Assert.Equal(0u, Helpers.Texel(target, 0));
                mDevice.DepthStencilSurface = null;
                chain.Begin();
                chain.End();
                Assert.Null(mDevice.DepthStencilSurface);

                chain.Reset(Helpers.Parameters(0, 16));
                Assert.Null(chain.SwapChain);
                chain.Reset(Helpers.Parameters(8, 8));
                Assert.Equal(8 * 8 * 4, chain.SwapChain.GetBackBuffer(0, BackBufferType.Mono).Texels.Length);
                chain.Dispose();
                Assert.Null(chain.SwapChain);
            }
        }
    }
}
