using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VisControls;
using Xunit;

// Windows Forms controls are made on one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisControls.Tests
{
    public class ControlTests : IDisposable
    {
        private readonly Form mForm = new Form { Width = 400, Height = 600 };

        public ControlTests()
        {
            mForm.Show();
        }

        public void Dispose()
        {
            mForm.Dispose();
        }

        [Fact]
        public void GlowingRadioButtonGlowsWhileChecked()
        {
            var button = new GlowingRadioButton { BackColor = Color.Blue };
            var other = new GlowingRadioButton();
            mForm.Controls.Add(button);
            mForm.Controls.Add(other);

            button.Checked = true;
            Assert.Equal(Color.Yellow, button.BackColor);
            button.GlowColor = Color.Red;
            Assert.Equal(Color.Red, button.BackColor);
            other.Checked = true;
            Assert.False(button.Checked);
            Assert.Equal(Color.Blue, button.BackColor);
        }

        [Fact]
        public void GroupBoxDropOpensAndClosesOnceAChange()
        {
            var content = new Panel { Height = 100 };
            var drop = new GroupBoxDrop(content, "Mode");
            mForm.Controls.Add(drop);
            int changes = 0;
            drop.DropStateChanged += (s, e) => changes++;

            Assert.Equal("Mode", drop.Title);
            Assert.True(drop.DropState);
            Assert.Equal(130, drop.Height);
            Assert.True(content.Visible);

            drop.DropState = false;
            Assert.Equal(27, drop.Height);
            Assert.False(content.Visible);
            Assert.Equal(1, changes);
            drop.DropState = false;
            Assert.Equal(1, changes);

            var title = drop.Controls.OfType<CheckBox>().Single();
            typeof(CheckBox).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(title, new object[] { EventArgs.Empty });
            Assert.True(drop.DropState);
            Assert.Equal(130, drop.Height);
            Assert.True(content.Visible);
            Assert.Equal(2, changes);

            drop.Width = 300;
            Assert.Equal(286, title.Width);
            Assert.Equal(300, drop.Controls.OfType<GroupBox>().Single().Width);
        }

        [Fact]
        public void GroupBoxDropContainerStacksDrops()
        {
            GroupBoxDropContainer container = ThreeDrops();
            Assert.Equal(3, container.DropCount);
            Assert.Equal(new[] { 0, 130, 210 }, Tops(container));
            AssertDropsFill(container);

            container.GetDrop(0).DropState = false;
            Assert.Equal(new[] { 0, 27, 107 }, Tops(container));

            container.Width = 250;
            AssertDropsFill(container);
        }

        [Fact]
        public void GroupBoxDropContainerRestacksWhenADropHidesOrGoes()
        {
            GroupBoxDropContainer container = ThreeDrops();

            container.GetDrop(1).Visible = false;
            Assert.Equal(130, container.GetDrop(2).Top);
            container.GetDrop(1).Visible = true;
            Assert.Equal(210, container.GetDrop(2).Top);

            GroupBoxDrop last = container.GetDrop(2);
            container.RemoveDrop(0);
            Assert.Equal(2, container.DropCount);
            Assert.Same(last, container.GetDrop(1));
            Assert.Equal(new[] { 0, 80 }, Tops(container));
        }

        private GroupBoxDropContainer ThreeDrops()
        {
            var container = new GroupBoxDropContainer { Width = 200 };
            mForm.Controls.Add(container);
            foreach (int height in new[] { 100, 50, 30 })
            {
                container.AddDrop(new GroupBoxDrop(new Panel { Height = height }, "Drop"));
            }
            return container;
        }

        private static void AssertDropsFill(GroupBoxDropContainer container)
        {
            Assert.All(Enumerable.Range(0, container.DropCount), i => Assert.Equal(container.ClientSize.Width, container.GetDrop(i).Width));
        }

        private static int[] Tops(GroupBoxDropContainer container)
        {
            return Enumerable.Range(0, container.DropCount).Select(i => container.GetDrop(i).Top).ToArray();
        }
    }
}
