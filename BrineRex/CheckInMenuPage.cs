namespace BrineRex
{
    /// <summary>
    /// The "Check-in" item of the slide-out menu: the check-in list. MainPage creates menu pages
    /// with Activator.CreateInstance, which needs a real parameterless constructor.
    /// </summary>
    public class CheckInMenuPage : CheckinListPage
    {
        public CheckInMenuPage() : base(false)
        {
        }
    }
}
