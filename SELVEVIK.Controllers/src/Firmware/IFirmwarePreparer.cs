/*
 * Declares a single parameterless step that yields an array of strings.
 */
namespace SELVEVIK.Controllers.Firmware
{
    public interface IFirmwarePreparer
    {
        string[] Prepare();
    }
}
