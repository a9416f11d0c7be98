/*
 * Lifecycle stages of an LCF generator: uninitialized, initialized and finalized.
 */
namespace SELVEVIK.Controllers.Render
{
    public enum LcfGeneratorState
    {
        Uninitialized,
        Initialized,
        Finalized
    }
}
