/*
 * Kinds of chunk an LCF file is made of, from the whole-file chunk down to canvas information.
 */
namespace SELVEVIK.Controllers.Render
{
    public enum LcfHeaderType
    {
        FileChunk,
        FileHeaderChunk,
        ImageDataChunk,
        PlaylistSequenceChunk,
        PlaylistChunk,
        TimelineChunk,
        CanvasInfoChunk
    }
}
