/*
 * Two horizontal alignment choices for an image: left or right.
 */
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public enum ImageAlignment
    {
        Left,
        Right
    }
}
