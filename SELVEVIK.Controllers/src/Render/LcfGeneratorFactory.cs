namespace SELVEVIK.Controllers.Render
{
  /// <summary>
  /// Creates lcf generators.
  /// </summary>
  public class LcfGeneratorFactory : ILcfGeneratorFactory
  {
    /// <summary>
    /// Creates this instance.
    /// </summary>
    /// <returns></returns>
    public ILcfGenerator Create()
    {
      // A generator accepts Init only once, so use one per file.
      return new LcfGenerator();
    }
  }
}
