namespace Eldavel.Mobile.Shared.Image
{
    public interface IImageProcessor<T>
    {
        /// <summary>
        /// Loads the picture at path and writes its thumbnail beside it.
        /// </summary>
        T LoadAndResizeBitmap(string path);
    }
}
