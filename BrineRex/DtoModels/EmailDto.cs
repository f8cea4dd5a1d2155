/*
 * Plain container for the order number, address, subject and body of one email.
 */
namespace BrineRex.DtoModels
{
    public class EmailDto
    {
        public string OrderNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
