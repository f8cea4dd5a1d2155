namespace BrineRex.Peripherals
{
    public static class ModelCapability
    {
        /// <summary>
        /// The port settings string StarIOPort.GetPort takes for the model: the mPOP is opened as a
        /// "Portable" printer, as the platform's StarMicronicService does.
        /// </summary>
        public static string PortSettingsAtModelIndex(ModelIndex modelIndex)
        {
            return "Portable";
        }
    }
}
