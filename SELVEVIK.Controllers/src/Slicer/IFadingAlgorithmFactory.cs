/*
 * Returns the IFadingAlgorithm for a given FadeType.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Slicer
{
    public interface IFadingAlgorithmFactory
    {
        IFadingAlgorithm Create(FadeType fadeType);
    }
}
