using System;
using Microsoft.DirectX;
using VisControls;
using Xunit;

namespace VisControls.Tests
{
    public class CameraTests
    {
        private static void AssertVector(float x, float y, float z, Vector3 v)
        {
            Assert.Equal(x, v.X, 4);
            Assert.Equal(y, v.Y, 4);
            Assert.Equal(z, v.Z, 4);
        }

        [Fact]
        public void PlacesLooksAndMoves()
        {
            var camera = new Camera();
            camera.Position = new Vector3(0, 0, -5);
            camera.lookAt(new Vector3(0, 0, 0), new Vector3(0, 1, 0));
            AssertVector(0, 0, 1, camera.ViewDir);
            AssertVector(0, 1, 0, camera.ViewUp);
            AssertVector(1, 0, 0, camera.ViewRight);
            AssertVector(0, 0, 5, new Vector3(camera.View.M41, camera.View.M42, camera.View.M43));

            camera.reset();
            camera.lookAt(new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            camera.moveOriented(new Vector3(0, 0, 2));
            AssertVector(2, 0, 0, camera.Position);
            camera.move(new Vector3(0, 1, 0));
            AssertVector(2, 1, 0, camera.Position);
            var other = new Camera();
            other.View = camera.View;
            AssertVector(2, 1, 0, other.Position);
            AssertVector(1, 0, 0, other.ViewDir);

            Camera copy = Helpers.RoundTrip(camera);
            Assert.Equal(camera.View, copy.View);
            AssertVector(2, 1, 0, copy.Position);
        }

        [Fact]
        public void RotatesAboutOwnOrWorldAxes()
        {
            var camera = new Camera();
            camera.rotate(new Vector3(0, (float)Math.PI / 2, 0));
            AssertVector(-1, 0, 0, camera.ViewDir);
            Assert.Equal(Math.PI / 2, camera.YawPitchRoll.Y, 4);

            camera.reset();
            camera.Position = new Vector3(0, 0, -5);
            camera.rotate(new Vector3((float)Math.PI / 2, (float)Math.PI / 2, 0));
            AssertVector(0, 1, 0, camera.ViewDir);
            AssertVector(5, 0, 0, new Vector3(camera.View.M41, camera.View.M42, camera.View.M43));

            camera.reset();
            camera.rotateOriented(new Vector3((float)Math.PI / 2, (float)Math.PI / 2, 0));
            AssertVector(-1, 0, 0, camera.ViewDir);
            AssertVector(0, 0, -1, camera.ViewUp);

            Quaternion rotation = camera.Rotation;
            camera.reset();
            camera.Position = new Vector3(1, 2, 3);
            camera.Rotation = rotation;
            AssertVector(-1, 0, 0, camera.ViewDir);
            AssertVector(-2, 3, 1, new Vector3(camera.View.M41, camera.View.M42, camera.View.M43));
        }

        [Fact]
        public void YawPitchRollAndFlip()
        {
            var camera = new Camera();
            // Pitch of 90 degrees: yaw and roll are not separable, so all turn goes to roll.
            camera.View = new Matrix { M13 = 1, M21 = -1, M32 = -1, M44 = 1 };
            Vector3 angles = camera.YawPitchRoll;
            Assert.Equal(Math.PI / 2, angles.X, 4);
            Assert.Equal(0f, angles.Y);
            Assert.Equal(Math.PI / 2, angles.Z, 4);

            camera.reset();
            camera.Position = new Vector3(3, 0, 0);
            camera.flip();
            AssertVector(-1, 0, 0, camera.ViewRight);
            Assert.Equal(3, camera.View.M41, 4);
        }

        [Fact]
        public void Projections()
        {
            var camera = new Camera();
            camera.perspectiveProj(800, 600, 1, 100);
            Assert.Equal(2, camera.Proj.M11, 4);
            Assert.Equal(8f / 3, camera.Proj.M22, 4);
            Assert.Equal(1, camera.Near);
            Assert.Equal(100, camera.Far);
            camera.perspectiveProj(600, 800, 1, 100);
            Assert.Equal(8f / 3, camera.Proj.M11, 4);
            Assert.Equal(2, camera.Proj.M22, 4);

            camera.perspectiveProjEx(2, 1, 1, 10);
            Assert.Equal(1, camera.Proj.M11, 4);
            Assert.Equal(2, camera.Proj.M22, 4);

            camera.perspectiveProjFov((float)Math.PI / 2, 2, 2, 10);
            Assert.Equal(0.5, camera.Proj.M11, 4);
            Assert.Equal(1, camera.Proj.M22, 4);
            Assert.Equal(2, camera.Near);

            camera.orthoProj(4, 2, 0, 10);
            Assert.Equal(0.5, camera.Proj.M11, 4);
            Assert.Equal(1, camera.Proj.M22, 4);
            Assert.Equal(0.1, camera.Proj.M33, 4);
            Assert.Equal(10, camera.Far);
        }
    }
}
