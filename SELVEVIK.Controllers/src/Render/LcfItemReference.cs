namespace SELVEVIK.Controllers.Render
{
    /// <summary>
    /// One timeline entry of an LCF playlist: how long a frame is shown and where its bytes start.
    /// The types are the file layout (UInt16 then UInt32, 6 bytes per entry).
    /// </summary>
    public class LcfItemReference
    {
        public ushort FrameDuration { get; set; }

        public uint FrameOffsetInFile { get; set; }
    }
}
