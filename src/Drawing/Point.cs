/*
 * Defines a marker drawn by the zoomable picture box: a position in picture coordinates, an icon,
 * an optional name, and a lock flag that stops it from being dragged. AnchorDx and AnchorDy turn
 * the anchor choice into pixel offsets that place the icon relative to that position.
 */
using System.Drawing;

namespace Geonoesis.WinForm.Drawing
{
    public class Point
    {
        /// <summary>
        /// This is a public field rather than a property, so callers can change the struct's X and
        /// Y in place; the X and Y properties also read and write through it.
        /// </summary>
        public PointF PointF;

        #region Constructor
        public Point(float x, float y, Icon icon, AnchorPoint anchorPoint)
        {
            PointF = new PointF(x, y);
            Icon = icon;
            AnchorPoint = anchorPoint;
        }
        #endregion Constructor

        #region Public Methods

        #region Properties
        public string Name { get; set; }
        public Icon Icon { get; set; }
        public bool IsLocked { get; set; }
        public AnchorPoint AnchorPoint { get; private set; }

        public float X { get => PointF.X; set => PointF.X = value; }
        public float Y { get => PointF.Y; set => PointF.Y = value; }

        /// <summary>
        /// Offset to adjust the image's left/center/right
        /// </summary>
        internal int AnchorDx
        {
            get
            {
                // For a 32-pixel-wide icon, centre anchors give -16 and right anchors give -32,
                // shifting the icon left so that column of the icon sits on the point.
                switch (AnchorPoint)
                {
                    case AnchorPoint.BottomCenter:
                    case AnchorPoint.MiddleCenter:
                    case AnchorPoint.TopCenter:
                        return -Icon.Width / 2;
                    case AnchorPoint.BottomLeft:
                    case AnchorPoint.MiddleLeft:
                    case AnchorPoint.TopLeft:
                        return 0;
                    case AnchorPoint.BottomRight:
                    case AnchorPoint.MiddleRight:
                    case AnchorPoint.TopRight:
                        return -Icon.Width;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Offset to adjust the image's top/middle/bottom
        /// </summary>
        internal int AnchorDy
        {
            get
            {
                // For a 32-pixel-tall icon, middle anchors give -16 and bottom anchors give -32,
                // so with BottomCenter the centre of the icon's bottom edge sits on the point.
                switch (AnchorPoint)
                {
                    case AnchorPoint.MiddleLeft:
                    case AnchorPoint.MiddleCenter:
                    case AnchorPoint.MiddleRight:
                        return -Icon.Height / 2;
                    case AnchorPoint.BottomLeft:
                    case AnchorPoint.BottomCenter:
                    case AnchorPoint.BottomRight:
                        return -Icon.Height;
                    case AnchorPoint.TopLeft:
                    case AnchorPoint.TopCenter:
                    case AnchorPoint.TopRight:
                        return 0;
                    default:
                        return 0;
                }
            }
        }
        #endregion Properties

        #endregion Public Methods
    }
}
