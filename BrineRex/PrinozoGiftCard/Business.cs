/*
 * Plain data holder for a business's name, description, contact details and active flag, with no
 * behavior.
 */
namespace BrineRex.PrinozoGiftCard
{
    public class Business
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
    }
}
