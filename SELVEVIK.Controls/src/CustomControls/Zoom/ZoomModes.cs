/*
 * Three zoom modes, with Fill at zero, so Fill is the default value.
 */
namespace SELVEVIK.Controls.CustomControls.Zoom
{
    public enum ZoomModes
    {
        Fill = 0,
        Original = 1,
        Custom = 2
    }
}
