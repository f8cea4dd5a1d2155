/*
 * Pairs the terminal's signed-in device user with an authenticated flag.
 */
using BrineRex.DtoModels;

namespace BrineRex.Models
{
    public class SleepSetting
    {
        public DeviceUserDto TerminalUser { get; set; }
        public bool TerminalAuthenticated { get; set; }
    }
}
