/*
 * Reads an LCF Stream passed to Open and exposes its playlists as Timelines. It returns a single
 * image by item reference, or frames or item references for a time window given as a start and a
 * duration in milliseconds on one timeline index.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SELVEVIK.Controllers.Render
{
    public interface ILcfReader : IDisposable
    {
        List<LcfPlaylist> Timelines { get; }
        int DisplaySizeInBytes { get; }

        void Open(Stream inputStream);
        byte[] GetImage(LcfItemReference lcfItemReference);
        List<byte[]> GetFrames(double startInMilliSeconds, double durationInMilliSeconds, int frameRate,  int timelineIndex);
        List<LcfItemReference> GetItemReferences(double startInMilliSeconds, double durationInMilliSeconds, int timelineIndex);
    }
}
