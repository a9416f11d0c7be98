/*
 * Holds the RenderSettings, which ImportRenderSettings replaces as a whole, and offers a
 * StartRendering call that takes no arguments.
 */
using SELVEVIK.Controllers.Data;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Render
{
    public interface IRenderControllerData : IControllerData
    {
        RenderSettings RenderSettings { get; }
        void ImportRenderSettings(RenderSettings renderSettings);
        void StartRendering();
    }
}
