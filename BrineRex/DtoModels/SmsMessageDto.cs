namespace BrineRex.DtoModels
{
    /// <summary>
    /// A text message the store server sends ("SmsService").
    /// </summary>
    public class SmsMessageDto
    {
        public string ToPhone { get; set; }
        public string MessageBody { get; set; }
    }
}
