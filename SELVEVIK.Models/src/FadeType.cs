namespace SELVEVIK.Models
{
    /// <summary>
    /// Explicit numbers keep each value fixed if members are reordered or inserted.
    /// </summary>
    public enum FadeType
    {
        // DO NOT CHANGE!!!!! FPGA Depends on these values
        None = 0,
        CrossFade = 1,
        FadeIn = 2,
        FadeOut = 3,
    }
}
