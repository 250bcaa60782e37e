/*
 * Declares the single conversion call, which receives only the user messages; the shown converter
 * gets its source specification and settings access through its constructor instead.
 */
using Obtanix.SettingsConversion;

namespace Obtanix
{
    public interface ISettingsConverter
    {
        void Convert(IUserMessages userMessages);
    }
}
