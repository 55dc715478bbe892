/*
 * A contract to validate autostart settings and to switch starting with Windows in the user's
 * autostart; both members return bool.
 */
namespace Interfaces
{
    public interface IAutostart
    {
        bool ValidateAndCorrectSettings(bool isAutostartEnabled);
        bool SetStartOnWindowsStartInUserAutostart(bool activate);
    }
}
