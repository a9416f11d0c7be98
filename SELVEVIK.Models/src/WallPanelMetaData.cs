/*
 * Optional width and height LED counts; each may be null.
 */
namespace SELVEVIK.Models
{
    public class WallPanelMetaData
    {
        public double? WidthInLeds { get; set; }
        public double? HeightInLeds { get; set; }
    }
}
