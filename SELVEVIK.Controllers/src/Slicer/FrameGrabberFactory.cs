namespace SELVEVIK.Controllers.Slicer
{
    public class FrameGrabberFactory : IFrameGrabberFactory
    {
        public IFrameGrabber Create(string mediaFileLocation)
        {
            // Each call gives a new grabber; nothing is shared.
            return new FrameGrabber(mediaFileLocation);
        }
    }
}
