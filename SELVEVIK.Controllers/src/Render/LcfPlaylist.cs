namespace SELVEVIK.Controllers.Render {

  using System.Collections.Generic;



  /// <summary>

  ///   Data which describes a playlist

  /// </summary>

  public class LcfPlaylist {

    /// <summary>

    ///   Initializes a new instance of the <see cref="LcfPlaylist" /> class.

    /// </summary>

    public LcfPlaylist() {

      // The list starts empty, so a playlist with no items still writes a timeline chunk.
      this.ItemReferences = new List<LcfItemReference>();

    }



    /// <summary>

    ///   Gets or sets the item references.

    /// </summary>

    /// <value> The item references. </value>

    public List<LcfItemReference> ItemReferences { get; set; }

  }

}
