/*
 * Two font styles, A and B, chosen through the builder's AppendFontStyle.
 */
namespace StarIoWrapper {
    public enum FontStyleType { A, B }
}
