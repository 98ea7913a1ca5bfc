/*
 * Shows an image that the user can zoom with the mouse wheel, pan by dragging with the middle
 * button and refit with a middle double-click. It also draws icon points and labelled lines, which
 * are stored in picture coordinates, on top of the image. ZoomInfo holds the shared view state: a
 * scale factor and the picture coordinate shown at the control's top-left corner. Painting,
 * hit-testing and the two coordinate conversion methods all read it, while the mouse handlers and
 * zoom methods change it and then invalidate. Left-dragging an unlocked point moves it, raising
 * PointsChanging when it is grabbed and PointsChanged when it is released.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Geonoesis.WinForm.Drawing;
using Point = Geonoesis.WinForm.Drawing.Point;

namespace Geonoesis.WinForm.Controls
{
    public class ZoomablePictureBox : PictureBox
    {
        private Image _image;

        public Image Image { get => _image;
            // Setting an image always clears the current points and lines. The view is refit with
            // ZoomAll only when the previous image was null. Replacing one image with another
            // keeps the current zoom and origin.
            set { var isFirstImage = _image == null; _image = value; Points?.Clear(); Lines?.Clear(); if (_image != null && isFirstImage) { ZoomAll(); }  else OnPaint(null); Invalidate(); }
        }
        /// <summary>
        /// This is the picture point that was under the cursor when middle-button panning began;
        /// OnMouseMove shifts the origin so that this point stays under the cursor.
        /// </summary>
        private PointF _panBase = new PointF(0, 0);
        public bool EnableFocusOnMouseMove { get; set; } = true;
        /// <summary>
        /// When false, left-dragging no longer moves the grabbed point, but PointsChanging and
        /// PointsChanged are still raised on press and release.
        /// </summary>
        public bool EnableInheritedMouseMoveEvent { get; set; } = true;
        public InterpolationMode InterpolationMode { get; set; } = InterpolationMode.NearestNeighbor;
        /// <summary>
        /// Zoom is view pixels per picture pixel, and X, Y is the picture coordinate drawn at the
        /// client's top-left corner.
        /// </summary>
        public ZoomInfoClass ZoomInfo { get; set; } = new ZoomInfoClass(0, 0, 1);
        public List<Point> Points { get; set; } = new List<Point>();
        public List<Line> Lines { get; set; } = new List<Line>();
        Cursor _previousCursor;
        /// <summary>
        /// This is the point grabbed by the left button, or null when no drag is in progress.
        /// </summary>
        Point _movingPoint;

        public event OnZooomChanged ZoomChanged;
        public event OnPointsChanged PointsChanged;
        public event OnPointsChanged PointsChanging;

        public delegate void OnZooomChanged(object sender, ZoomChangedEvenArgs e);
        public delegate void OnPointsChanged(object sender, EventArgs e, Point pointIcon);
        public delegate void OnPointsChanging(object sender, EventArgs e, Point pointIcon);

        public class ZoomChangedEvenArgs : EventArgs
        {
            public ZoomInfoClass ZoomInfo { get; set; }
            internal ZoomChangedEvenArgs(ZoomInfoClass zoomInfo)
            {
                ZoomInfo = zoomInfo;
            }
        }
        public class ZoomInfoClass
        {
            public float Zoom { get; set; }
            public int X { get; set; }
            public int Y { get; set; }

            public ZoomInfoClass(int x, int y, float zoom)
            {
                X = x;
                Y = y;
                Zoom = zoom;
            }
            public string ToString()
            {
                return string.Join(";", X, Y, Zoom);
            }

            /// <summary>
            /// Scale is called before Translate, and the default order is prepend, so a point is
            /// shifted by the origin first and then scaled. The result is view = Zoom * (picture -
            /// origin), the same mapping as PictureToCurrentView.
            /// </summary>
            public Matrix ToMatrix()
            {
                Matrix matrix = new Matrix();
                matrix.Scale(Zoom, Zoom);
                matrix.Translate(-X, -Y);

                return matrix;            
            }
            public Rectangle TranformRectangle(Rectangle sourceRectangle)
            {
                // This maps the client rectangle to the image region it shows, offset by the
                // origin and divided by Zoom. With a 400x300 client, Zoom 2 and origin (10, 20),
                // the source is (10, 20, 200, 150).
                return new Rectangle(sourceRectangle.X + X, sourceRectangle.Y + Y, (int)(sourceRectangle.Width / Zoom), (int)(sourceRectangle.Height / Zoom));
            }

        }
        public ZoomablePictureBox() : base()
        {
            // UserPaint with AllPaintingInWmPaint and DoubleBuffer sends all drawing through
            // OnPaint without flicker, and ResizeRedraw repaints the whole control when it is
            // resized.
            try { SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true); MouseDoubleClick += OnMouseDoubleClick; MouseWheel += OnMouseWheel; MouseDown += OnMouseDown; MouseMove += OnMouseMove; MouseUp += OnMouseUp; Resize += OnResize; }
            catch (Exception) { }
        }
        public PointF CurrentViewToPicture(int x, int y)
        {
            // This is the inverse of PictureToCurrentView: with Zoom 2 and origin (10, 20), view
            // (100, 40) maps to picture (60, 40).
            float x1 = x / ZoomInfo.Zoom + ZoomInfo.X;
            float y1 = y / ZoomInfo.Zoom + ZoomInfo.Y;
            return new PointF(x1, y1);
        }
        public System.Drawing.Point PictureToCurrentView(double x, double y)
        {
            int x1 = (int)(ZoomInfo.Zoom * (x - ZoomInfo.X));
            int y1 = (int)(ZoomInfo.Zoom * (y - ZoomInfo.Y));
            return new System.Drawing.Point(x1, y1);
        }
        public void ZoomAll()
        {
            if (_image != null)
            {
                // The smaller of the two axis ratios is used so the whole image fits: a 400x300
                // control showing an 800x400 image gives min(0.75, 0.5) = 0.5.
                ZoomInfo.Zoom = (float)Math.Min((double)this.Height / Image.Height, (double)this.Width / Image.Width);
                ZoomInfo.X = 0;
                ZoomInfo.Y = 0;
                ZoomChanged?.Invoke(this, new ZoomChangedEvenArgs(this.ZoomInfo));
                Invalidate();
            }
        }

        public void ZoomTo(PointF point, float zoom)
        {
            ZoomInfo.Zoom = zoom;
            // The origin is set so the given picture point lands at the client centre. For
            // example, Width 400, zoom 2 and point.X 300 give X = 300 - 200 / 2 = 200. Width / 2
            // is an integer division done before the float divide. Unlike ZoomAll, this raises no
            // ZoomChanged.
            ZoomInfo.X = (int)(point.X - this.Width / 2 / ZoomInfo.Zoom);
            ZoomInfo.Y = (int)(point.Y - this.Height / 2 / ZoomInfo.Zoom);
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // With no image, only the background is painted. A null PaintEventArgs, as passed
                // by the Image setter, paints nothing.
                if (_image == null)
                {
                    if (e == null) return;
                    base.OnPaintBackground(e);
                    return;
                }

                if (e == null) return;
                e.Graphics.InterpolationMode = this.InterpolationMode;
                Rectangle viewport = ClientRectangle;
                // Only the image region visible at the current zoom and origin is stretched over
                // the whole client area, using the chosen interpolation mode.
                Rectangle source = ZoomInfo.TranformRectangle(viewport);
                e.Graphics.DrawImage(_image, viewport, source, GraphicsUnit.Pixel);
                foreach (var point in this.Points)
                {
                    var viewPoints = new PointF[] { point.PointF };
                    using (var matrix = ZoomInfo.ToMatrix()) matrix.TransformPoints(viewPoints);
                    // The icon is offset by its anchor so that the chosen corner, edge or centre
                    // of the icon sits on the point. The name box is placed relative to the point
                    // itself, not the icon.
                    e.Graphics.DrawIcon(point.Icon, (int)viewPoints[0].X + point.AnchorDx, (int)viewPoints[0].Y + point.AnchorDy);
                    if(!string.IsNullOrEmpty(point.Name)) DrawText(point.Name, 7, e.Graphics, (int)(viewPoints[0].X), (int)(viewPoints[0].Y));
                }
                foreach (var line in this.Lines)
                {
                    var viewPoints = new PointF[] { line.StartPoint, line.EndPoint };
                    using (var matrix = ZoomInfo.ToMatrix()) matrix.TransformPoints(viewPoints);
                    e.Graphics.DrawLine(line.Pen, viewPoints[0], viewPoints[1]);
                    // The label box goes at the midpoint of the two transformed end points. Lines
                    // are drawn after points, so they appear over the icons.
                    if (!string.IsNullOrEmpty(line.Label)) DrawText(line.Label, 9, e.Graphics, (int)(viewPoints.Average(x => x.X)), (int)(viewPoints.Average(x => x.Y)));
                }
                // The base Paint event is raised last so that subscribers can draw over the image
                // and the overlays.
                base.OnPaint(e);
            }
            catch (Exception)
            {

            }
        }
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (_image == null) return;
            // This restores the cursor that was saved when middle-button panning started.
            if (e.Button == MouseButtons.Middle) { this.Cursor = _previousCursor; return; }
            if (e.Button == MouseButtons.Left && _movingPoint != null)
            {
                // A drag ends when the left button is released: PointsChanged reports the moved
                // point and the grab is cleared.
                this.PointsChanged?.Invoke(this, new EventArgs(), this._movingPoint);
                _movingPoint = null;
            }
        }
        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle) ZoomAll();
        }
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (_image == null) return;
            if (e.Button == MouseButtons.Middle)
            {
                _panBase = CurrentViewToPicture(e.X, e.Y);
                _previousCursor = this.Cursor;
                this.Cursor = Cursors.Hand;
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                var searchPoint = CurrentViewToPicture(e.X, e.Y);
                // The hit test allows 5 view pixels on each axis, converted to picture units, so
                // at Zoom 2 the tolerance is 2.5. The first match in list order wins, and locked
                // points cannot be grabbed.
                var pointFound = Points.FirstOrDefault(x => Math.Abs(x.PointF.X - searchPoint.X) < 5 / ZoomInfo.Zoom && Math.Abs(x.PointF.Y - searchPoint.Y) < (5 / ZoomInfo.Zoom));
                if (pointFound != null && !pointFound.IsLocked)
                {
                    this._movingPoint = pointFound;
                    this.PointsChanging?.Invoke(this, new EventArgs(), this._movingPoint);
                }
            }
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_image == null) return;

            if (this.EnableFocusOnMouseMove)
                this.Focus();

            if (e.Button == MouseButtons.Middle)
            {

                var cursorPicturePoint = CurrentViewToPicture(e.X, e.Y);
                // The origin moves by how far the anchored picture point has drifted from under
                // the cursor, which puts it back under the cursor. With Zoom 1, an anchor at X 50
                // and the cursor now over picture X 40, X grows by 10.
                ZoomInfo.X += (int)(_panBase.X - cursorPicturePoint.X);
                ZoomInfo.Y += (int)(_panBase.Y - cursorPicturePoint.Y);
                this.ZoomChanged?.Invoke(this, new ZoomChangedEvenArgs(this.ZoomInfo));
                Invalidate();
                return;
            }
            if (e.Button == MouseButtons.Left && this.EnableInheritedMouseMoveEvent && _movingPoint != null)
            {

                var movingTo = CurrentViewToPicture(e.X, e.Y);
                // PointF is a public field of the point class, so its coordinates can be assigned
                // in place and the point follows the cursor in picture coordinates.
                _movingPoint.PointF.X = movingTo.X;
                _movingPoint.PointF.Y = movingTo.Y;
                Invalidate();
                return;
            }
        }
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            if (_image != null)
            {
                // This zooms around the cursor. The origin moves to the cursor's picture position,
                // the zoom changes, and then the origin moves back by the cursor offset at the new
                // scale. With Zoom 1, X 0 and e.X 100, one notch up gives X = 100, Zoom 1.2, then
                // X = 100 - 83 = 17, so the cursor stays over picture X of about 100.
                ZoomInfo.X += Convert.ToInt32((double)e.X / ZoomInfo.Zoom);
                ZoomInfo.Y += Convert.ToInt32((double)e.Y / ZoomInfo.Zoom);
                // Each notch changes the zoom by a fifth of its current value, whatever the size
                // of the delta: 1 becomes 1.2 going up or 0.8 going down.
                ZoomInfo.Zoom += Math.Sign(e.Delta) * ZoomInfo.Zoom / 5;
                ZoomInfo.X -= Convert.ToInt32((double)e.X / ZoomInfo.Zoom);
                ZoomInfo.Y -= Convert.ToInt32((double)e.Y / ZoomInfo.Zoom);
                this.ZoomChanged?.Invoke(this, new ZoomChangedEvenArgs(this.ZoomInfo));
                Invalidate();
            }
        }
        private void OnResize(object sender, EventArgs e)
        {
            // Every resize refits the whole image, so the user's zoom and pan are lost.
            ZoomAll();
        }
        void DrawText(string text, int size, Graphics graphics, int x, int y)
        {
            // The text sits 5 pixels right of and below the anchor, inside a light-yellow box with
            // a black border that extends 1 pixel past the measured text on each side.
            x += 5;
            y += 5;
            using (var fontFamily = new FontFamily("Verdana"))
            using (var font = new Font(fontFamily, size, FontStyle.Italic))
            using (var pen = new Pen(Brushes.Black))
            {
                var measurements = graphics.MeasureString(text, font);
                graphics.FillRectangle(Brushes.LightYellow, x-1, y-1, measurements.Width + 2, measurements.Height + 2);
                graphics.DrawRectangle(pen, x - 1, y - 1, measurements.Width + 2, measurements.Height + 2);
                graphics.DrawString(text, font, Brushes.Red, x, y);
            }
        }

        void DrawTextHalo(string text, Graphics graphics, int x, int y, float HaloSize)
        {
            // The text outline is drawn at one fifth scale into a small bitmap with a wide white
            // pen. That bitmap is stretched over the whole client area with bicubic interpolation
            // to give a soft white halo, and the full-size text is then filled in red on top.
            Bitmap bmp = new Bitmap(ClientSize.Width / 5, ClientSize.Height / 5);
            GraphicsPath path = new GraphicsPath();
            path.AddString(text, new FontFamily("Verdana"), 2, 10, new System.Drawing.Point(x, y), StringFormat.GenericTypographic);
            Graphics bmpGraph = Graphics.FromImage(bmp);
            Matrix matrix = new Matrix(0.2f, 0, 0, 0.2f, -0.2f, -0.2f);
            bmpGraph.SmoothingMode = SmoothingMode.AntiAlias;
            bmpGraph.Transform = matrix;
            Pen bigPen = new Pen(Color.White, HaloSize);
            bmpGraph.DrawPath(bigPen, path);
            bmpGraph.FillPath(Brushes.White, path);
            bmpGraph.Dispose();

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(bmp, ClientRectangle, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel);
            graphics.FillPath(Brushes.Red, path);
            path.Dispose();
        }
    }
}
