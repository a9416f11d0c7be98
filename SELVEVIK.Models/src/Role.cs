/*
 * Three roles with explicit integer values: Master, Slave, Standalone.
 */
namespace SELVEVIK.Models
{
    public enum Role
    {
        Master = 0,
        Slave = 1,
        Standalone = 2,
    }
}
