namespace SELVEVIK.Controllers.Slicer
{
    public interface IFrameGrabberFactory
    {
        /// <summary>
        /// Returns a new grabber bound to the single given media file.
        /// </summary>
        IFrameGrabber Create(string mediaFileLocation);
    }
}
