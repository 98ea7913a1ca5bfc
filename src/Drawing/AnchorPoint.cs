namespace Geonoesis.WinForm.Drawing
{
    /// <summary>
    /// Which part of a Point's icon sits on its position.
    /// </summary>
    public enum AnchorPoint
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
