/*
 * Sixteen international settings selectable through the builder's AppendInternational method.
 */
namespace StarIoWrapper {
    public enum InternationalType {
        USA, France, Germany, UK, Denmark, Sweden, Italy, Spain,
        Japan, Norway, Denmark2, Spain2, LatinAmerica, Korea, Ireland, Legal
    }
}
