using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// One page of the customer list; CurrentPage counts from 0.
    /// </summary>
    public class CustomerWrapperDto
    {
        public List<CustomerDto> Customers { get; set; }
        public int CustomersInPage { get; set; }
        public int CurrentPage { get; set; }
        public int PageCount { get; set; }
    }
}
