/*
 * Nine PDF417 error correction levels, ECC0 through ECC8, for the PDF417 appends.
 */
namespace StarIoWrapper {
    public enum Pdf417Level { ECC0, ECC1, ECC2, ECC3, ECC4, ECC5, ECC6, ECC7, ECC8 }
}
