/*
 * Type with no members; Newtonsoft.Json serializes it to an empty JSON object.
 */
namespace SELVEVIK.Services.Web.Contracts
{
    public class EmptyContract
    {
    }
}
