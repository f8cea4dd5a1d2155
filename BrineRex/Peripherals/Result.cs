namespace BrineRex.Peripherals
{
    /// <summary>
    /// Handed to the callback of Communication.SendCommands once the job is over. It carries
    /// nothing: no caller reads an outcome.
    /// </summary>
    public class Result
    {
    }
}
