namespace SELVEVIK.Models
{
    // DO NOT CHANGE!!!!! FPGA depends on these values
    public enum Mode
    {
        /// <summary>
        /// The numbers are explicit, so adding members cannot shift them.
        /// </summary>
        Player = 0,
        Streaming = 1,
    }
}
