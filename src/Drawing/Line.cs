/*
 * Holds the data for a line segment drawn by the zoomable picture box: two endpoints in picture
 * coordinates, a pen, and an optional label drawn at the midpoint.
 */
using System.Drawing;

namespace Geonoesis.WinForm.Drawing
{
    public class Line
    {
        #region Constructor

        public Line() { }
        #endregion Constructor

        #region Public Methods
        #region Properties
        public PointF StartPoint { get; set; }
        public PointF EndPoint { get; set; }
        public string Label { get; set; }
        public Pen Pen { get; set; }
        #endregion Properties

        #endregion Public Methods
    }
}
