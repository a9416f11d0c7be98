namespace SELVEVIK.Models
{
    // Fade properties for a layer i.e. is this layer fading on the Left or Right
    public enum FadeSide
    {
        /// <summary>
        /// Values are implicit: Left is 0 and the default, Right is 1.
        /// </summary>
        Left,
        Right
    }
}
