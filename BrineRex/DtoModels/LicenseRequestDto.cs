using System;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// The body of a device registration ("License").
    /// </summary>
    public class LicenseRequestDto
    {
        public string SerialNo { get; set; }
        public string BusinessName { get; set; }
        public string BusinessAddress { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public DateTime ExpireDate { get; set; }
    }
}
