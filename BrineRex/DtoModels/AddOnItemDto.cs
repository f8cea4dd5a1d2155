namespace BrineRex.DtoModels
{
    /// <summary>
    /// One add-on. AddOnGroupName is filled in by the add-on page from its group.
    /// </summary>
    public class AddOnItemDto
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string AddOnGroupName { get; set; }
    }
}
