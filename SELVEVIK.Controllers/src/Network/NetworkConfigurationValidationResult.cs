/*
 * Pairs a pass/fail flag with a message describing the outcome.
 */
namespace SELVEVIK.Controllers.Network
{
    public class NetworkConfigurationValidationResult
    {
        public bool Valid { get; set; }
        public string Message { get; set; }
    }
}
