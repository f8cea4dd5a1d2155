/*
 * Checks that a fresh session with no setup opens on the first-run settings page, with Save
 * disabled.
 */
using Xunit;

namespace BrineRex.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartWithoutServerShowsTheFirstRunPage()
        {
            using var s = new Session();
            s.App.WaitFor("SETTINGS");
            var screen = s.App.Screen();
            Assert.Contains("Business Name", screen);
            Assert.Contains("(Save) (disabled)", screen);
        }
    }
}
