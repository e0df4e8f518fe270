/*
 * Lists the device platforms; Ios is implicitly 2, and default(DeviceType) is 0, which matches
 * neither member.
 */
namespace GarraVio.Models
{
    public enum DeviceType
    {
        Android = 1,
        Ios
    }
}
