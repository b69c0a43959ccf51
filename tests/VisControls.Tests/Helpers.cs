/*
 * Shared test utilities: a BinaryFormatter round trip through memory, and a small Direct3D device
 * whose hardware adapter renders into a throwaway Panel.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace VisControls.Tests
{
    static class Helpers
    {
        public static T RoundTrip<T>(T value)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, value);
            // Rewind after writing, or Deserialize would start reading at the end of the stream.
            stream.Position = 0;
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        public static PresentParameters Parameters(int width, int height)
        {
            // A 16-bit depth buffer is created automatically with the back buffer.
            return new PresentParameters { BackBufferWidth = width, BackBufferHeight = height, EnableAutoDepthStencil = true, AutoDepthStencilFormat = DepthFormat.D16 };
        }

        public static Device MakeDevice()
        {
            return new Device(0, DeviceType.Hardware, new Panel(), CreateFlags.SoftwareVertexProcessing, Parameters(16, 16));
        }

        public static uint Texel(Surface surface, int index)
        {
            // Treats Texels as packed 4-byte texels, so texel n starts at byte n * 4.
            return System.BitConverter.ToUInt32(surface.Texels, index * 4);
        }
    }
}
