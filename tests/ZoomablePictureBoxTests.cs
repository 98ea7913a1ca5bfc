/*
 * Tests ZoomablePictureBox by calling its protected mouse handlers through a subclass and
 * recording, in order, the zoom and point events it raises. Images are generated bitmaps with one
 * colour per quarter, so a pixel read from a rendered snapshot shows where the image was drawn.
 * Every conversion rests on the view state X;Y;Zoom: a view pixel v maps to picture X + v / Zoom,
 * and a picture pixel p maps to view (p - X) * Zoom.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Geonoesis.WinForm.Controls;
using Geonoesis.WinForm.Drawing;
using Xunit;
using Point = Geonoesis.WinForm.Drawing.Point;

namespace Geonoesis.WinForm.Tests
{
    public class ZoomablePictureBoxTests
    {
        /// <summary>
        /// Reaches the protected mouse methods, which raise the events the control listens to.
        /// </summary>
        class Box : ZoomablePictureBox
        {
            /// <summary>
            /// Each test clears this after construction where it needs to drop the event raised by
            /// the first fit.
            /// </summary>
            public List<string> Raised = new List<string>();

            public Box(int width, int height, Image image)
            {
                Size = new Size(width, height);
                Image = image;
                ZoomChanged += (s, e) => Raised.Add("zoom " + e.ZoomInfo.ToString());
                PointsChanging += (s, e, p) => Raised.Add("changing " + p.Name);
                PointsChanged += (s, e, p) => Raised.Add("changed " + p.Name + " " + p.PointF);
            }

            public void Mouse(string what, MouseButtons button, int x, int y, int delta = 0)
            {
                // Click count is always 1; an unrecognised action name does nothing.
                var e = new MouseEventArgs(button, 1, x, y, delta);
                switch (what)
                {
                    case "down": OnMouseDown(e); break;
                    case "move": OnMouseMove(e); break;
                    case "up": OnMouseUp(e); break;
                    case "wheel": OnMouseWheel(e); break;
                    case "double": OnMouseDoubleClick(e); break;
                }
            }
        }

        /// <summary>
        /// Red, green, blue and yellow quarters: top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        static Bitmap Quarters(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.FillRectangle(Brushes.Red, 0, 0, width / 2, height / 2);
                // Using width - width / 2 for the right half leaves no column unfilled at odd
                // sizes, so width 5 splits as 2 + 3. Lime is pure green.
                g.FillRectangle(Brushes.Lime, width / 2, 0, width - width / 2, height / 2);
                g.FillRectangle(Brushes.Blue, 0, height / 2, width / 2, height - height / 2);
                g.FillRectangle(Brushes.Yellow, width / 2, height / 2, width - width / 2, height - height / 2);
            }
            return bitmap;
        }

        /// <summary>
        /// Compares ARGB values because Color equality also compares names, so Color.Yellow would
        /// not equal a pixel read back from the bitmap.
        /// </summary>
        static int PixelAt(Bitmap bitmap, int x, int y) => bitmap.GetPixel(x, y).ToArgb();

        [Fact]
        public void Paint_ShowsTheWholeFittedImageWithPointsAndLinesAtTheirPlaces()
        {
            // The fitted zoom is the smaller of 408/200 = 2.04 and 312/100 = 3.12, so the image
            // fills the width exactly.
            var box = new Box(408, 312, Quarters(200, 100));
            var iconBitmap = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(iconBitmap)) g.Clear(Color.Magenta);
            // With a 16x16 icon anchored at its bottom-right corner, the pixel 8 left and 8 up
            // from the anchor lies inside the icon.
            box.Points.Add(new Point(150, 25, Icon.FromHandle(iconBitmap.GetHicon()), AnchorPoint.BottomRight) { Name = "P" });
            box.Lines.Add(new Line { StartPoint = new PointF(10, 60), EndPoint = new PointF(90, 60), Pen = new Pen(Color.Black, 3), Label = "L" });
            var shot = new Bitmap(408, 312);
            box.DrawToBitmap(shot, new Rectangle(0, 0, 408, 312));

            Assert.Equal(2.04f, box.ZoomInfo.Zoom);
            // (199,99) is the image's last pixel, in the yellow bottom-right quarter.
            var bottomRight = box.PictureToCurrentView(199, 99);
            Assert.Equal(Color.Yellow.ToArgb(), PixelAt(shot, bottomRight.X, bottomRight.Y));
            var anchor = box.PictureToCurrentView(150, 25);
            Assert.Equal(Color.Magenta.ToArgb(), PixelAt(shot, anchor.X - 8, anchor.Y - 8));
            var onLine = box.PictureToCurrentView(30, 60);
            Assert.Equal(Color.Black.ToArgb(), PixelAt(shot, onLine.X, onLine.Y));
        }

        [Fact]
        public void Image_FitsOnFirstSetResizeAndMiddleDoubleClick_AReplacementClearsOverlaysAndKeepsTheView()
        {
            var box = new Box(400, 300, null);
            box.Image = Quarters(800, 400);
            // Fit zoom for 800x400 in 400x300 is min(0.5, 0.75) = 0.5, with offset 0;0.
            Assert.Equal(0.5f, box.ZoomInfo.Zoom);
            Assert.Equal(new[] { "zoom 0;0;0.5" }, box.Raised);

            box.ZoomTo(new PointF(300, 200), 2);
            box.Points.Add(new Point(1, 1, SystemIcons.Information, AnchorPoint.TopLeft));
            box.Lines.Add(new Line());
            box.Image = Quarters(100, 100);
            // ZoomTo centres (300,200) in the 400x300 view, giving offset 300 - 200/2 = 200 and
            // 200 - 150/2 = 125. The replacement image keeps that view.
            Assert.Equal("200;125;2", box.ZoomInfo.ToString());
            Assert.Empty(box.Points);
            Assert.Empty(box.Lines);

            box.Mouse("double", MouseButtons.Left, 0, 0);
            Assert.Equal(2, box.ZoomInfo.Zoom);
            box.Mouse("double", MouseButtons.Middle, 0, 0);
            // A middle double-click refits a 100x100 image in 400x300: min(4, 3) = 3. A left
            // double-click just before it changed nothing.
            Assert.Equal("0;0;3", box.ZoomInfo.ToString());
            box.Size = new Size(200, 300);
            // A resize refits: min(200/100, 300/100) = 2.
            Assert.Equal(2, box.ZoomInfo.Zoom);
        }

        [Fact]
        public void Wheel_ZoomsByAFifthAboutTheCursor()
        {
            var box = new Box(400, 300, Quarters(400, 300));
            box.Raised.Clear();

            box.Mouse("wheel", MouseButtons.None, 100, 50, 120);
            // One wheel notch of 120 multiplies zoom 1 by 1.2. The offset becomes 100 - 100/1.2,
            // about 16.67, so picture (100,50) stays under the cursor, within float rounding.
            Assert.Equal(1.2f, box.ZoomInfo.Zoom, 4);
            Assert.InRange(box.CurrentViewToPicture(100, 50).X, 99.5f, 100.5f);
            Assert.InRange(box.CurrentViewToPicture(100, 50).Y, 49.5f, 50.5f);
            Assert.Equal(new[] { "zoom " + box.ZoomInfo.ToString() }, box.Raised);
        }

        [Fact]
        public void MiddleDrag_PansKeepingThePressedPointUnderTheCursor()
        {
            var box = new Box(400, 300, Quarters(400, 300));
            box.Raised.Clear();
            var cursor = box.Cursor;

            box.Mouse("down", MouseButtons.Middle, 100, 100);
            Assert.Equal(Cursors.Hand, box.Cursor);
            box.Mouse("move", MouseButtons.Middle, 150, 120);
            Assert.Equal(new PointF(100, 100), box.CurrentViewToPicture(150, 120));
            // Pressing at picture (100,100) and moving to view (150,120) at zoom 1 gives offset
            // 100 - 150 = -50 and 100 - 120 = -20.
            Assert.Equal(new[] { "zoom -50;-20;1" }, box.Raised);
            box.Mouse("up", MouseButtons.Middle, 150, 120);
            Assert.Equal(cursor, box.Cursor);
        }

        [Fact]
        public void ZoomTo_CentresThePoint_AndTheConversionsMatchTheirExamples()
        {
            var box = new Box(400, 300, null);
            box.ZoomTo(new PointF(500, 250), 2);
            // Offset is 500 - 200/2 = 400 and 250 - 150/2 = 175, so (500,250) lands at the view
            // centre.
            Assert.Equal(new System.Drawing.Point(200, 150), box.PictureToCurrentView(500, 250));

            box.ZoomInfo = new ZoomablePictureBox.ZoomInfoClass(100, 0, 2);
            Assert.Equal(125, box.CurrentViewToPicture(50, 0).X);
            Assert.Equal(50, box.PictureToCurrentView(125, 0).X);
            // The rectangle maps from view to picture: x = 100 + 0/2 and width 800/2 = 400.
            Assert.Equal(new Rectangle(100, 0, 400, 300), box.ZoomInfo.TranformRectangle(new Rectangle(0, 0, 800, 600)));
            var points = new[] { new PointF(125, 10) };
            box.ZoomInfo.ToMatrix().TransformPoints(points);
            // The matrix maps picture to view: ((125 - 100) * 2, 10 * 2) = (50,20).
            Assert.Equal(new PointF(50, 20), points[0]);
            Assert.Equal("100;0;2", box.ZoomInfo.ToString());
        }

        [Fact]
        public void LeftDrag_MovesAnUnlockedPointAndLeavesALockedOne()
        {
            var box = new Box(400, 300, Quarters(400, 300));
            var free = new Point(50, 50, SystemIcons.Information, AnchorPoint.MiddleCenter) { Name = "free" };
            var locked = new Point(200, 200, SystemIcons.Information, AnchorPoint.MiddleCenter) { Name = "locked", IsLocked = true };
            box.Points.AddRange(new[] { free, locked });
            box.Raised.Clear();

            // The press at (53,47) lies within the centred icon of the point at (50,50), so it
            // grabs that point.
            box.Mouse("down", MouseButtons.Left, 53, 47);
            box.Mouse("move", MouseButtons.Left, 80, 90);
            // The point lands on the cursor itself, not offset by the 3,-3 grab distance.
            Assert.Equal(new PointF(80, 90), free.PointF);
            box.Mouse("up", MouseButtons.Left, 80, 90);
            // The whole drag raises one changing and one changed event.
            Assert.Equal(new[] { "changing free", "changed free {X=80, Y=90}" }, box.Raised);

            box.Mouse("down", MouseButtons.Left, 200, 200);
            box.Mouse("move", MouseButtons.Left, 250, 250);
            box.Mouse("up", MouseButtons.Left, 250, 250);
            Assert.Equal(new PointF(200, 200), locked.PointF);
            // Dragging the locked point raised no events and left it in place.
            Assert.Equal(2, box.Raised.Count);
        }
    }
}
