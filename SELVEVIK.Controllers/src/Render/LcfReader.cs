namespace SELVEVIK.Controllers.Render {

  using System;

  using System.Collections.Generic;

  using System.IO;

  using SELVEVIK.Common;



  /// <summary>

  ///   Reads in lcf files

  /// </summary>

  public class LcfReader : ILcfReader {

    /// <summary>

    ///   The file version

    /// </summary>

    private const byte FileVersionByte1 = 1;



    /// <summary>

    ///   The file version

    /// </summary>

    private const byte FileVersionByte2 = 0;



    /// <summary>

    ///   The swap file in which the data is stored

    /// </summary>

    private Stream lcfMemoryStream;



    /// <summary>

    ///   true if a valid lcf file is being read

    /// </summary>

    private bool isValid;



    /// <summary>

    ///   Gets the display size in bytes.

    /// </summary>

    /// <value>

    ///   The display size in bytes.

    /// </value>

    public int DisplaySizeInBytes { get; private set; }



    /// <summary>

    ///   Gets the timelines.

    /// </summary>

    /// <value>

    ///   The timelines.

    /// </value>

    public List<LcfPlaylist> Timelines { get; private set; }



    /// <summary>

    ///   Reads in a valid lcf file

    /// </summary>

    /// <param name="inputStream"> </param>

    public void Open(Stream inputStream) {

      // isValid stays false until every check passes, so GetImage refuses a file that failed
      // part-way. This reader keeps the stream and disposes it later, or on the next Open.
      this.isValid = false;

      if (this.lcfMemoryStream != null && this.lcfMemoryStream != inputStream) {

        this.lcfMemoryStream.Dispose();

      }

      // Offsets 0, 6 and 14 are fixed because the writer always emits a 6-byte FileChunk header
      // and an 8-byte version chunk before the image data. The FileChunk size must equal the whole
      // stream length.
      this.lcfMemoryStream = inputStream;



      // Check FileChunk

      this.VerifySection(0, LcfHeaderType.FileChunk, this.lcfMemoryStream.Length);



      // Check version

      this.VerifySection(6, LcfHeaderType.FileHeaderChunk, 2 + 4 + 2);

      // Only version 1.0 is accepted.
      this.VerifyVersion(6);



      // Check Image data

      var imageDataSectionLength = this.GetSectionLength(14, LcfHeaderType.ImageDataChunk);

      // Chunk sizes include their header, so this is the offset of the playlist sequence chunk.
      var currentPosition = 14 + imageDataSectionLength;



      // The playlist sequence and canvas info chunks must follow, so the image chunk may not reach
      // the end of the stream.
      if (currentPosition >= this.lcfMemoryStream.Length) {

        throw new InvalidDataException("Incorrect header Length in section " + LcfHeaderType.ImageDataChunk);

      }



      // Check playlists

      var playlistSectionLength = this.GetSectionLength(currentPosition, LcfHeaderType.PlaylistSequenceChunk);

      var startPositionPostImageData = currentPosition + playlistSectionLength;



      // A sequence of exactly 6 bytes holds no playlists, and the canvas info chunk must still
      // follow it.
      if (playlistSectionLength < 6 || startPositionPostImageData >= this.lcfMemoryStream.Length) {

        throw new InvalidDataException("Incorrect header Length in section " + LcfHeaderType.PlaylistSequenceChunk);

      }



      // This is replaced on each Open.
      this.Timelines = new List<LcfPlaylist>();

      // This starts at 6 to skip the sequence header; bytesRead is counted from the sequence
      // start.
      var bytesRead = 6; // bytes read of playlistsection

     

      while (playlistSectionLength - bytesRead > 0)

      {
        var startPosition = bytesRead + currentPosition;

        var sectionLength = this.GetSectionLength(startPosition, LcfHeaderType.PlaylistChunk);



        // A playlist needs at least its own header plus a timeline header (12 bytes), and it may
        // not run past the sequence.
        if (sectionLength < 2 + 4 + 6 || (bytesRead + sectionLength) > playlistSectionLength) {

          throw new InvalidDataException("Incorrect header Length in section " + LcfHeaderType.PlaylistChunk);

        }



        this.ExtractTimeline(startPosition, sectionLength);

        bytesRead += sectionLength;

      }

     

      // Canvas info sits right after the playlist sequence: a 6-byte header plus a 4-byte frame
      // length.
      this.VerifySection(startPositionPostImageData, LcfHeaderType.CanvasInfoChunk, 2 + 4 + 4);

      this.lcfMemoryStream.Seek(startPositionPostImageData + 2 + 4, SeekOrigin.Begin);

      var displaySizeBuffer = new byte[4];

      this.lcfMemoryStream.Read(displaySizeBuffer, 0, 4);



      // This is the frame length in bytes (width x height x 3), used as the read size in GetImage.
      this.DisplaySizeInBytes = (int)BitConverter.ToUInt32(displaySizeBuffer, 0);



      this.isValid = true;

    }



    /// <summary>

    /// Gets the image.

    /// </summary>

    /// <param name="lcfItemReference">The lcf image reference.</param>

    /// <returns>An image if the reference is correct.</returns>

    /// <exception cref="System.IndexOutOfRangeException">lcfItemReference out of range</exception>

    public byte[] GetImage(LcfItemReference lcfItemReference) {

      // GetImage requires a completed Open; a failed Open leaves this false.
      if (!this.isValid) {

        throw new Exception("First open a valid lcf file.");

      }



      // Frame offsets are absolute stream positions, as the generator writes them.
      this.lcfMemoryStream.Seek(lcfItemReference.FrameOffsetInFile, SeekOrigin.Begin);



      var frameBuffer = new byte[this.DisplaySizeInBytes];



      var bytesRead = this.lcfMemoryStream.Read(frameBuffer, 0, frameBuffer.Length);



      // A short read means the offset plus the frame length runs past the end of the stream.
      if (bytesRead != frameBuffer.Length) {

        throw new IndexOutOfRangeException("lcfItemReference out of range");

      }



      return frameBuffer;

    }



    /// <summary>

    ///   Gets all frames between a certain interval

    /// </summary>

    /// <param name="startInMilliseconds"> start of the interval </param>

    /// <param name="durationInMilliseconds"> duration of the interval </param>

    /// <param name="frameRate"> The frame rate at which images from timeline should be extracted </param>

    /// <param name="timelineIndex"> playlist in which has to be looked </param>

    /// <returns> a list of images for the requested time </returns>

    public List<byte[]> GetFrames(double startInMilliseconds, double durationInMilliseconds, int frameRate, int timelineIndex) {

      if (frameRate == 0) {

        throw new ArgumentException("The framerate can never be 0", "frameRate");

      }



      // 30 fps gives 33.3 ms, so a 1000 ms interval yields 30 frames, at times 0, 33.3 ... 966.7;
      // above 1000 fps a frame lasts less than a millisecond.
      var frameDuration = 1000.0 / frameRate;



      var frames = new List<byte[]>();



      var startTime = startInMilliseconds;

      var endTime = durationInMilliseconds + startInMilliseconds;



      for (var time = startTime; time < endTime; time += frameDuration) {

        // The time is truncated to whole milliseconds before the lookup.
        frames.Add(this.GetFrame((int)time, timelineIndex));

      }



      return frames;

    }



    /// <summary>

    /// Gets the frame.

    /// </summary>

    /// <param name="time">The time.</param>

    /// <param name="timelineIndex">The timeline index.</param>

    /// <returns>

    /// An image.

    /// </returns>

    private byte[] GetFrame(int time, int timelineIndex) {

      var timeline = this.Timelines[timelineIndex];



      double currentTime = 0;

      byte[] outputImage = null;

      foreach (var frame in timeline.ItemReferences) {

        // The >= comparison means a time on a boundary takes the earlier frame: with durations 100
        // and 100, time 100 returns the first.
        if (currentTime + frame.FrameDuration >= time) {

          outputImage = this.GetImage(frame);

          break;

        }



        currentTime += frame.FrameDuration;

      }



      // Times past the end of the timeline hold the last frame; a timeline without frames gives a
      // black frame.
      if (outputImage == null) {

        outputImage = timeline.ItemReferences.Count > 0 ? this.GetImage(timeline.ItemReferences[timeline.ItemReferences.Count - 1]) : new byte[this.DisplaySizeInBytes];

      }



      return outputImage;

    }



    /// <summary>

    /// This function retrieves the frames (image references) within a certain time interval (e.g. for fading purposes).

    /// </summary>

    /// <param name="startInMilliSeconds">

    /// The start time.

    /// </param>

    /// <param name="durationInMilliSeconds">

    /// Period of interval.

    /// </param>

    /// <param name="timelineIndex">

    /// The list in which the intervals are stored.

    /// </param>

    /// <returns>

    /// List with frames between a certain time interval.

    /// </returns>

    public List<LcfItemReference> GetItemReferences(double startInMilliSeconds, double durationInMilliSeconds, int timelineIndex) {

      var timeline = this.Timelines[timelineIndex];

      var returnList = new List<LcfItemReference>();



      double currentTimelineTime = 0;

      var startReaderPosition = startInMilliSeconds;

      var endReaderPosition = startInMilliSeconds + durationInMilliSeconds;



      var summedFrameDuration = 0;

      foreach (var frame in timeline.ItemReferences) {

        // The loop stops at the first item that starts at or after the interval end.
        if (currentTimelineTime >= endReaderPosition) {

          break;

        }



        // Every item that overlaps the interval is taken, including one that ends exactly at its
        // start.
        if (currentTimelineTime + frame.FrameDuration >= startReaderPosition) {

          returnList.Add(frame);

          // This sums the durations of the taken items in milliseconds.
          summedFrameDuration += frame.FrameDuration;

        }



        currentTimelineTime += frame.FrameDuration;

      }



      // The list is padded with the last item until the summed durations cover the requested
      // duration. Example: with three 100 ms items, start 250 and duration 200, only the third
      // overlaps (100 ms). It is then added once more, giving [third, third].
      if (timeline.ItemReferences.Count > 0) {

        var frameToAdd = timeline.ItemReferences[timeline.ItemReferences.Count - 1];

        while (summedFrameDuration < durationInMilliSeconds) {

          returnList.Add(frameToAdd);

          summedFrameDuration += frameToAdd.FrameDuration;

        }

      }



      return returnList;

    }



    /// <summary>

    /// Extracts a timeline from a playlist

    /// </summary>

    /// <param name="playlistPosition">The playlist position.</param>

    /// <param name="playlistSize">The playlist size.</param>

    private void ExtractTimeline(int playlistPosition, int playlistSize) {

      // The timeline chunk starts right after the 6-byte playlist header and must fill the rest of
      // the playlist.
      var timelinePosition = playlistPosition + 6;

      this.VerifySection(timelinePosition, LcfHeaderType.TimelineChunk, playlistSize - 6);

      // Subtracting both 6-byte headers leaves the item bytes: a 24-byte playlist holds 12 bytes,
      // which is two 6-byte items.
      var timelineSize = playlistSize - 2 - 4 - 4 - 2;

      if (timelineSize % 6 != 0) {

        throw new InvalidDataException("Timeline element not a full multiple of " + LcfHeaderType.TimelineChunk);

      }



      var playlist = new LcfPlaylist();



      this.lcfMemoryStream.Seek(timelinePosition + 6, SeekOrigin.Begin);

      for (var size = 0; size < timelineSize; size += 6) {

        var itemReferenceBuffer = new byte[6];

        this.lcfMemoryStream.Read(itemReferenceBuffer, 0, 6);



        // This is the layout the generator writes: a UInt16 duration at 0 and a UInt32 offset at
        // 2.
        var frameDuration = BitConverter.ToUInt16(itemReferenceBuffer, 0);

        var frameOffsetInFile = BitConverter.ToUInt32(itemReferenceBuffer, 2);



        playlist.ItemReferences.Add(new LcfItemReference { FrameDuration = frameDuration, FrameOffsetInFile = frameOffsetInFile });

      }



      // Timelines keep file order, so index i matches the generator's playlist id i.
      this.Timelines.Add(playlist);

    }



    /// <summary>

    ///   Verifies the section.

    /// </summary>

    /// <param name="startPosition"> The startPosition. </param>
    /// <param name="length"> The length of the section. </param>
    /// <param name="headerType">The header type.</param>

    private void VerifySection(int startPosition, LcfHeaderType headerType, long length) {

      var sectionLength = this.GetSectionLength(startPosition, headerType);



      // Sizes must match exactly, so larger chunks are rejected too.
      if (sectionLength != length) {

        throw new InvalidDataException("Incorrect header Length in section " + headerType);

      }

    }



    /// <summary>

    ///   Verifies the version.

    /// </summary>

    /// <param name="headerPosition"> The start position of the header. </param>

    private void VerifyVersion(int headerPosition) {

      var buffer = new byte[2];

      // The version bytes follow the 6-byte chunk header.
      this.lcfMemoryStream.Seek(headerPosition + 2 + 4, SeekOrigin.Begin);

      this.lcfMemoryStream.Read(buffer, 0, 2);

      if (buffer[0] != FileVersionByte1 || buffer[1] != FileVersionByte2)

      {

        throw new InvalidDataException("Incorrect Version");

      }

    }



    /// <summary>

    ///   Checks the header id at the given position and returns the section length

    /// </summary>

    /// <param name="startPosition"> The startposition of the section. </param>

    /// <param name="headerType"> Type of the header. </param>

    /// <returns> The length of the section. </returns>

    private int GetSectionLength(int startPosition, LcfHeaderType headerType) {

      var buffer = new byte[2 + 4];

      this.lcfMemoryStream.Seek(startPosition, SeekOrigin.Begin);

      this.lcfMemoryStream.Read(buffer, 0, 2 + 4);



      if (BitConverter.ToUInt16(buffer, 0) != (ushort)headerType) {

        throw new InvalidDataException("Unexpected header ID, expected " + headerType);

      }



      // In this cast, sizes above int.MaxValue wrap to negative values and so fail the check
      // below.
      var sectionSize = (int)BitConverter.ToUInt32(buffer, 2);

      // Every size includes its own 6-byte header, so anything smaller cannot be valid.
      if (sectionSize < 6) {

        throw new InvalidDataException("Incorrect header Length in section " + headerType);

      }



      return sectionSize;

    }



    /// <summary>

    /// Cleans up unmanaged resources claimed by the current object.

    /// </summary>

    public void Dispose() {

      Utilities.UnsubscribeAllEventHandlers(this);



      // This disposes the stream passed to Open, so the caller's stream is closed here.
      if (this.lcfMemoryStream != null) {

        this.lcfMemoryStream.Dispose();

      }



      this.lcfMemoryStream = null;

    }

  }

}
