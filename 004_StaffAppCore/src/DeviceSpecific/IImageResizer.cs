namespace StaffApp.Core.DeviceSpecific
{
    /// <summary>
    /// Scales an encoded image down to fit within the given size (implemented by each platform).
    /// </summary>
    public interface IImageResizer
    {
        byte[] ResizeImage(byte[] imageData, int width, int height);
    }
}
