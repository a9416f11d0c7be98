namespace SELVEVIK.Controllers.Render {

  using System;

  using System.Collections.Generic;

  using System.IO;

  using System.Windows;



  using SELVEVIK.Common;



  /// <summary>

  ///   A lcf file consists of 3 parts:

  ///   1. A list of playlists, that state the way the image data should be looped through for each of the rendered timelines.

  ///   2. The image data

  ///   3. The way to show the image data to the consumer

  ///   

  ///   These 3 parts are reflected in the structure of the Lcf file.

  ///   Each chunk starts with a header: UInt16 (Chunk id) - UInt32 (Chunk size, header included)

  ///   ------------------------------------------

  ///   FileChunk                 - UInt32 (File size)

  ///   FileHeaderChunk           - Byte = 1 - Byte = 0 (Version)

  ///   ImageDataChunk            - UInt32 (Datasize)

  ///    - Streamed image data

  ///  

  ///   PlaylistSequenceChunk     - UInt32 (Datasize)

  ///   PlaylistChunk             - UInt32 (Datasize)

  ///   TimelineChunk             - UInt32 (Datasize)

  ///   - Timeline_item  - UInt16 (Frame Duration)  - UInt32 (Image Reference)

  ///   - Timeline_item  - UInt16 (Frame Duration)  - UInt32 (Image Reference)

  ///

  ///   PlaylistChunk             - UInt32 (Datasize)

  ///   TimelineChunk             - UInt32 (Datasize)

  ///   - Timeline_item  - UInt16 (Frame Duration)  - UInt32 (Image Reference)

  ///   - Timeline_item  - UInt16 (Frame Duration)  - UInt32 (Image Reference)

  ///   

  ///   

  ///   CanvasInfoChunk           - UInt32 (Datasize)

  ///   - uint32 (Image size LxWx3)

  ///   

  ///   ------------------------------------------

  /// </summary>

  public class LcfGenerator : ILcfGenerator {

    /// <summary>

    ///   The file version

    /// </summary>

    private const byte FileVersionByte1 = 1;



    /// <summary>

    ///   The file version

    /// </summary>

    private const byte FileVersionByte2 = 0;



    /// <summary>

    ///   The position in the stream at which the beginning of the file header is written.

    /// </summary>

    private long fileHeaderPosition;



    /// <summary>

    ///   The position in the stream at which the beginning of the image section is written.

    /// </summary>

    private long imageDataHeaderPosition;



    /// <summary>

    ///   The current state of the generator.

    /// </summary>

    private LcfGeneratorState lcfGeneratorState;



    /// <summary>

    ///   The stream to write to.

    /// </summary>

    private Stream lcfStream;



    /// <summary>

    ///   The size that the images should have

    /// </summary>

    private Size displaySize;



    /// <summary>

    ///   List used to store data for the timeline

    /// </summary>

    private List<LcfPlaylist> playlists;



    /// <summary>

    ///   Initializes the writer.

    /// </summary>

    /// <param name="stream"> The stream to write to. </param>

    /// <param name="numberOfPlaylists"> The number of playlists which are being rendered. </param>

    /// <param name="size"> The display size for the images. </param>

    /// <exception cref="System.InvalidOperationException"> Init cannot be called twice. </exception>

    /// <exception cref="System.ArgumentException">

    ///   Cannot write to a closed stream. - or - We do not support zero or less playlists. - or - We do not support for negative or zero display sizes.

    /// </exception>

    public void Init(Stream stream, int numberOfPlaylists, Size size) {

      // Init may run only once per instance; a finalized generator also fails this check.
      if (this.lcfGeneratorState != LcfGeneratorState.Uninitialized) {

        throw new InvalidOperationException("Init cannot be called twice.");

      }



      // Only CanWrite is checked here, but FinalizeFile reads Position and seeks back to patch
      // sizes, so the stream must also be seekable.
      if (!stream.CanWrite) {

        throw new ArgumentException("Cannot write to a closed stream.", "stream");

      }



      if (numberOfPlaylists < 1) {

        throw new ArgumentException("We do not support zero or less playlists.", "numberOfPlaylists");

      }



      if (size.Width <= 0 || size.Height <= 0) {

        throw new ArgumentException("We do not support for negative or zero display sizes.", "size");

      }



      this.lcfGeneratorState = LcfGeneratorState.Initialized;

      this.lcfStream = stream;



      // Chunk headers are 6 bytes: a 2-byte id and a 4-byte size that counts the header itself.
      // This writes FileChunk at offset 0, the 8-byte version chunk at 6 and ImageDataChunk at 14.
      // The reader checks these exact offsets, so the stream must start at position 0.
      this.WriteFileHeader();

      this.WriteFileVersion();

      // The image data chunk is written last and left open. Every AddImage call appends raw bytes
      // inside it until FinalizeFile patches its size.
      this.WriteImageDataHeader();



      this.displaySize = size;



      this.playlists = new List<LcfPlaylist>();



      // Playlist ids passed to AddImage and AddItemReferencesToPlaylist index this list, so valid
      // ids run from 0 to numberOfPlaylists - 1.
      for (var i = 0; i < numberOfPlaylists; i++) {

        this.playlists.Add(new LcfPlaylist());

      }

    }



    /// <summary>

    ///   Adds the specified image.

    /// </summary>

    /// <param name="imageData"> The image to add. </param>

    /// <param name="duration"> The duration. </param>

    /// <param name="playlistId"> The playlist in which the duration should be added. </param>

    /// <returns> The stream position at which the image is stored. </returns>

    /// <exception cref="InvalidOperationException"> Init should be called first. </exception>

    public uint AddImage(byte[] imageData, ushort duration, int playlistId) {

      if (this.lcfGeneratorState != LcfGeneratorState.Initialized) {

        throw new InvalidOperationException("Init should be called first.");

      }



      // Images are raw 3-byte RGB pixels, so a 10 x 4 display needs exactly 120 bytes.
      if (this.displaySize.Width * this.displaySize.Height * 3 != imageData.Length) {

        throw new ArgumentException("The size is not corresponding with the displaysize.", "imageData");

      }



      // The returned offset is the absolute stream position of the image. The reader seeks to it
      // directly, and callers can pass it to AddItemReferencesToPlaylist to show the same image
      // again without storing it twice.
      var position = (uint) WriteDataBlock(this.lcfStream, imageData);



      this.playlists[playlistId].ItemReferences.Add(new LcfItemReference { FrameDuration = duration, FrameOffsetInFile = position });



      return position;

    }



    /// <summary>

    ///   Adds the item references to playlist.

    /// </summary>

    /// <param name="references"> The references. </param>

    /// <param name="playlistId"> The playlist to write to. </param>

    /// <exception cref="InvalidOperationException"> Init should be called first. </exception>

    public void AddItemReferencesToPlaylist(List<LcfItemReference> references, int playlistId) {

      if (this.lcfGeneratorState != LcfGeneratorState.Initialized) {

        throw new InvalidOperationException("Init should be called first.");

      }



      // A null list is ignored. No image data is written here, so the references must point at
      // offsets already returned by AddImage.
      if (references == null) {

        return;

      }



      this.playlists[playlistId].ItemReferences.AddRange(references);

    }



    /// <summary>

    ///   Finalizes the file.

    /// </summary>

    /// <exception cref="System.InvalidOperationException">Init should be called first.</exception>

    public void FinalizeFile() {

      if (this.lcfGeneratorState != LcfGeneratorState.Initialized) {

        throw new InvalidOperationException("Init should be called first.");

      }



      // The image chunk size must be patched now, before playlist bytes are appended. The size is
      // measured as the current position minus the header position, so patching later would
      // include the playlists.
      WriteCorrectLengthInHeader(this.lcfStream, this.imageDataHeaderPosition);



      // This is written with a placeholder size and patched once every playlist has been appended.
      var playlistDataHeaderPosition = WriteHeader(this.lcfStream, LcfHeaderType.PlaylistSequenceChunk, 0);



      this.WritePlaylistData();



      WriteCorrectLengthInHeader(this.lcfStream, playlistDataHeaderPosition);



      // The canvas chunk has a fixed 4-byte payload, so its final size of 10 bytes is known up
      // front.
      WriteHeader(this.lcfStream, LcfHeaderType.CanvasInfoChunk, sizeof(uint));



      // This stores the frame length in bytes rather than width and height: 10 x 4 gives 120.
      var displaySizeInBytes = BitConverter.GetBytes((uint) (this.displaySize.Width * this.displaySize.Height * 3));

      this.lcfStream.Write(displaySizeInBytes, 0, displaySizeInBytes.Length);



      // The file size is patched last so it spans every chunk. The reader requires it to equal the
      // stream length.
      WriteCorrectLengthInHeader(this.lcfStream, this.fileHeaderPosition);



      this.lcfGeneratorState = LcfGeneratorState.Finalized;



      // The stream given to Init is closed here. The Finalized state makes every later call on
      // this instance throw.
      this.lcfStream.Dispose();

      this.lcfStream = null;

    }



    /// <summary>

    ///   Writes the playlist data.

    /// </summary>

    private void WritePlaylistData() {

      foreach (var playlist in this.playlists) {

        // Each playlist chunk holds exactly one timeline chunk, and the reader relies on this when
        // it checks their sizes.
        var playlistHeaderPosition = WriteHeader(this.lcfStream, LcfHeaderType.PlaylistChunk, 0);



        var timeLineHeaderPosition = WriteHeader(this.lcfStream, LcfHeaderType.TimelineChunk, 0);



        // Each item is 6 bytes: a UInt16 duration followed by a UInt32 image offset. Both use
        // BitConverter's machine byte order, as the reader does.
        foreach (var itemReference in playlist.ItemReferences) {

          var duration = BitConverter.GetBytes(itemReference.FrameDuration);

          var position = BitConverter.GetBytes(itemReference.FrameOffsetInFile);



          this.lcfStream.Write(duration, 0, duration.Length);

          this.lcfStream.Write(position, 0, position.Length);

        }



        // The inner timeline size is patched before the enclosing playlist size, and both are
        // measured to the same position. An empty playlist gives sizes 12 and 6.
        WriteCorrectLengthInHeader(this.lcfStream, timeLineHeaderPosition);



        WriteCorrectLengthInHeader(this.lcfStream, playlistHeaderPosition);

      }

    }



    /// <summary>

    ///   Writes the file header.

    /// </summary>

    private void WriteFileHeader() {

      this.fileHeaderPosition = WriteHeader(this.lcfStream, LcfHeaderType.FileChunk, 0);

    }



    /// <summary>

    ///   Writes the file version.

    /// </summary>

    private void WriteFileVersion() {

      WriteHeader(this.lcfStream, LcfHeaderType.FileHeaderChunk, sizeof(byte) + sizeof(byte));



      // The reader accepts only these two bytes, 1 then 0.
      this.lcfStream.WriteByte(FileVersionByte1);

      this.lcfStream.WriteByte(FileVersionByte2);

    }



    /// <summary>

    ///   Writes the header.

    /// </summary>

    /// <param name="writer"> The stream to write to. </param>

    /// <param name="headerType"> Type of the chunk. </param>

    /// <param name="sectionSize"> Size of the section. </param>

    /// <returns> The position the position the header is written om. </returns>

    private static long WriteHeader(Stream writer, LcfHeaderType headerType, uint sectionSize) {

      // The position before the header is returned so its size field can be patched later.
      var position = writer.Position;



      var id = BitConverter.GetBytes((ushort) headerType);



      // The stored size counts the 6 header bytes too, so a 2-byte payload gives 8.
      var size = BitConverter.GetBytes(sectionSize + sizeof(ushort) + sizeof(uint));



      writer.Write(id, 0, id.Length);

      writer.Write(size, 0, size.Length);



      return position;

    }



    /// <summary>

    ///   Writes the size of the section into the size field of the header at the given position.

    /// </summary>

    /// <param name="writer"> The writer. </param>

    /// <param name="headerPosition"> The header position. </param>

    private static void WriteCorrectLengthInHeader(Stream writer, long headerPosition) {

      var currentPosition = writer.Position;

      // The length runs from the header start to the current position, header included. For a
      // header at 14 and a position of 1214, this writes 1200.
      var headerLength = BitConverter.GetBytes((uint) (currentPosition - headerPosition));



      const int HeaderIdLength = sizeof(ushort);

      // This skips the 2-byte id to overwrite only the size field, then seeks back so later writes
      // keep appending.
      writer.Seek(headerPosition + HeaderIdLength, SeekOrigin.Begin);



      writer.Write(headerLength, 0, headerLength.Length);



      writer.Seek(currentPosition, SeekOrigin.Begin);

    }



    /// <summary>

    ///   Writes the data block.

    /// </summary>

    /// <param name="writer"> The stream to write to. </param>

    /// <param name="bytes"> The bytes to write. </param>

    /// <returns> The stream position at which the data block is written. </returns>

    private static long WriteDataBlock(Stream writer, byte[] bytes) {

      var writePosition = writer.Position;

      writer.Write(bytes, 0, bytes.Length);

      return writePosition;

    }



    /// <summary>

    ///   Writes the image data header.

    /// </summary>

    private void WriteImageDataHeader() {

      this.imageDataHeaderPosition = WriteHeader(this.lcfStream, LcfHeaderType.ImageDataChunk, 0);

    }



    /// <summary>

    /// Cleans up unmanaged resources claimed by the current object.

    /// </summary>

    public void Dispose() {

      // If this is called before FinalizeFile, the size fields keep their placeholder values; the
      // stream is closed either way.
      Utilities.UnsubscribeAllEventHandlers(this);



      if (this.lcfStream != null) {

        this.lcfStream.Dispose();

      }



      this.lcfStream = null;

    }

  }

}
