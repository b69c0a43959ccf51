/*
 * Tests Transfer2D's control points and colour lookup: points sorted by density, blending between
 * neighbours, clamping at the ends, and surviving serialization.
 */
using VisControls;
using Xunit;

namespace VisControls.Tests
{
    public class Transfer2DTests
    {
        [Fact]
        public void PointsStayOrderedAndBlend()
        {
            var transfer = new Transfer2D();
            Assert.Equal(0, transfer.AddPoint(0.6f, 0xFF305070));
            Assert.Equal(0, transfer.AddPoint(0.2f, 0xFF102030));
            // The result is the sorted insertion index: 0.4 lands between 0.2 and 0.6.
            Assert.Equal(1, transfer.AddPoint(0.4f, 0xFFFFFFFF));
            transfer.RemovePoint(1);
            Assert.Equal(2, transfer.ElementCount);
            Assert.Equal(0.6f, transfer.GetDensity(1));
            Assert.Equal(0xFF305070, transfer.GetColor(1));
            // At 0.5 the weight is (0.5 - 0.2) / (0.6 - 0.2) = 0.75, so red gives 0x10 + 0.75 *
            // 0x20 = 0x28, green 0x44 and blue 0x60.
            Assert.Equal(0xFF284460u, transfer.GetValue(0.5f));

            var copy = Helpers.RoundTrip(transfer);
            Assert.Equal(0xFF284460u, copy.GetValue(0.5f));
        }

        [Fact]
        public void EndsAndOutOfRangeDensities()
        {
            var transfer = new Transfer2D();
            Assert.Equal(0u, transfer.GetValue(0.5f));
            transfer.AddPoint(0.5f, 0xFF00FF00);
            Assert.Equal(0xFF00FF00, transfer.GetValue(0.1f));
            Assert.Equal(0xFF00FF00, transfer.GetValue(0.9f));

            // 1.5 is clamped to density 1, so it sorts after 0.5.
            Assert.Equal(1, transfer.AddPoint(1.5f, 0xFFFF0000));
            Assert.Equal(0, transfer.AddPoint(-0.5f, 0xFF0000FF));
            Assert.Equal(0f, transfer.GetDensity(0));
            Assert.Equal(1f, transfer.GetDensity(2));
            // Densities outside the points' range take the nearest end colour.
            Assert.Equal(0xFF0000FF, transfer.GetValue(-1f));
            Assert.Equal(0xFFFF0000, transfer.GetValue(2f));
        }
    }
}
