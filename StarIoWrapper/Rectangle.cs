namespace StarIoWrapper {
    /// <summary>
    /// Print area for BeginPageMode: origin X, Y and size Width, Height.
    /// </summary>
    public struct Rectangle {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
