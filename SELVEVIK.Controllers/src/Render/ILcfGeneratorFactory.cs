/*
 * Creates ILcfGenerator instances, which are IDisposable, so the receiver disposes each one.
 */
namespace SELVEVIK.Controllers.Render
{
    public interface ILcfGeneratorFactory
    {
        ILcfGenerator Create();
    }
}
