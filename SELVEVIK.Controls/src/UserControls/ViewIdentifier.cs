/*
 * Identifies five views by fixed numbers, with SurfaceConfigurator at zero.
 */
namespace SELVEVIK.Controls.UserControls
{
    public enum ViewIdentifier
    {
        SurfaceConfigurator = 0,
        Uploader = 1,
        Scheduler = 2,
        ContentManager = 3,
        ContentConverter = 4
    }
}
