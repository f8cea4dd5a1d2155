namespace BrineRex.DtoModels
{
    /// <summary>
    /// A terminal user from the store server ("DeviceUsers"); the list is also kept as JSON in
    /// SqliteDeviceUserList.
    /// </summary>
    public class DeviceUserDto
    {
        public string UserName { get; set; }
        public string PassCode { get; set; }
        public bool IsSupervisor { get; set; }
        public bool IsManager { get; set; }
        public bool IsController { get; set; }
    }
}
