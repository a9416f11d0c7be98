/*
 * Fades frames held as byte arrays, either within one list or between a left list and a right
 * list.
 */
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Slicer
{
    public interface IFadingAlgorithm
    {
        List<byte[]> Apply(List<byte[]> imagesToFade);
        List<byte[]> Apply(List<byte[]> framesLeft, List<byte[]> framesRight);
    }
}
