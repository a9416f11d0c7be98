/*
 * Writes an LCF file to a Stream. Init receives the stream, the number of playlists and the canvas
 * Size. Images, each with a ushort duration, and item reference lists are then added per integer
 * playlist id, and FinalizeFile completes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace SELVEVIK.Controllers.Render
{
    public interface ILcfGenerator : IDisposable
    {
        void Init(Stream stream, int numberOfPlaylists, Size size);
        uint AddImage(byte[] imageData, ushort duration, int playlistId);
        void AddItemReferencesToPlaylist(List<LcfItemReference> references, int playlistId);
        void FinalizeFile();
    }
}
