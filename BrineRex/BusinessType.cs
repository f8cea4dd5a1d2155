/*
 * Holds a single settable Name string.
 */
namespace BrineRex
{
    public class BusinessType
    {
        public BusinessType()
        {
        }

        public string Name { get; set; }
    }
}
