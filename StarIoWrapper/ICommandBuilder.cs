/*
 * Contract for a printer command builder that collects print operations and exposes them as bytes.
 * Every append method returns void, and the only output member is the Commands byte array, which
 * matches the byte buffer that IPort.WritePort accepts. Most operations come in overload families:
 * a plain form, and a form that takes a byte[] value alongside the setting. Barcodes, bitmaps,
 * PDF417 and QR codes also have WithAbsolutePosition and WithAlignment variants that add an int
 * position or an AlignmentPosition as the last argument. Enum arguments come from the small enums
 * in this namespace.
 */
using System.IO;

namespace StarIoWrapper {
    public interface ICommandBuilder {
        void Append(byte value);
        void Append(byte[] value);

        /// <summary>
        /// The absolute position is a plain int; the interface sets no range or unit for it.
        /// </summary>
        void AppendAbsolutePosition(byte[] value, int position);
        void AppendAbsolutePosition(int position);

        void AppendAlignment(AlignmentPosition position);
        void AppendAlignment(byte[] value, AlignmentPosition position);

        /// <summary>
        /// height is an int, width is a BarcodeWidth mode and hri is a flag; the two variants below
        /// add a position or an alignment as the final argument.
        /// </summary>
        void AppendBarcode(byte[] value, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri);
        void AppendBarcodeWithAbsolutePosition(byte[] value, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, int position);
        void AppendBarcodeWithAlignment(byte[] value, BarcodeSymbology symbology, BarcodeWidth width, int height, bool hri, AlignmentPosition position);

        /// <summary>
        /// Bitmap input is a Stream. The shorter overloads drop width and bothScale, rotation, or
        /// both, so each of the three bitmap families has four shapes.
        /// </summary>
        void AppendBitmap(Stream stream, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation);
        void AppendBitmap(Stream stream, bool diffusion, BitmapConverterRotation rotation);
        void AppendBitmap(Stream stream, bool diffusion, int width, bool bothScale);
        void AppendBitmap(Stream stream, bool diffusion);

        void AppendBitmapWithAbsolutePosition(Stream stream, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation, int position);
        void AppendBitmapWithAbsolutePosition(Stream stream, bool diffusion, BitmapConverterRotation rotation, int position);
        void AppendBitmapWithAbsolutePosition(Stream stream, bool diffusion, int width, bool bothScale, int position);
        void AppendBitmapWithAbsolutePosition(Stream stream, bool diffusion, int position);

        void AppendBitmapWithAlignment(Stream stream, bool diffusion, int width, bool bothScale, BitmapConverterRotation rotation, AlignmentPosition position);
        void AppendBitmapWithAlignment(Stream stream, bool diffusion, BitmapConverterRotation rotation, AlignmentPosition position);
        void AppendBitmapWithAlignment(Stream stream, bool diffusion, int width, bool bothScale, AlignmentPosition position);
        void AppendBitmapWithAlignment(Stream stream, bool diffusion, AlignmentPosition position);

        void AppendBlackMark(BlackMarkType type);

        void AppendCharacterSpace(int space);

        void AppendCodePage(CodePageType type);

        void AppendCutPaper(CutPaperAction action);

        void AppendEmphasis(bool emphasis);
        void AppendEmphasis(byte[] value);

        void AppendFontStyle(FontStyleType type);

        void AppendInitialization(InitializationType type);

        void AppendInternational(InternationalType type);

        void AppendInvert(bool invert);
        void AppendInvert(byte[] value);

        /// <summary>
        /// Line feeds take no argument, a byte[] value, a line count, or both value and count.
        /// </summary>
        void AppendLineFeed();
        void AppendLineFeed(byte[] value);
        void AppendLineFeed(int line);
        void AppendLineFeed(byte[] value, int line);

        void AppendLineSpace(int lineSpace);

        void AppendLogo(LogoSize size, int number);

        void AppendMultiple(int width, int height);
        void AppendMultiple(byte[] value, int width, int height);

        void AppendMultipleHeight(int height);
        void AppendMultipleHeight(byte[] value, int height);

        void AppendMultipleWidth(int width);
        void AppendMultipleWidth(byte[] value, int width);

        /// <summary>
        /// Page mode rotation reuses BitmapConverterRotation, and the vertical position is a plain
        /// int.
        /// </summary>
        void AppendPageModeRotation(BitmapConverterRotation rotation);

        void AppendPageModeVerticalAbsolutePosition(int position);

        /// <summary>
        /// line, column, module and aspect are ints with no range given here; level picks one of
        /// ECC0 to ECC8.
        /// </summary>
        void AppendPdf417(byte[] value, int line, int column, Pdf417Level level, int module, int aspect);
        void AppendPdf417WithAbsolutePosition(byte[] value, int line, int column, Pdf417Level level, int module, int aspect, int position);
        void AppendPdf417WithAlignment(byte[] value, int line, int column, Pdf417Level level, int module, int aspect, AlignmentPosition position);

        void AppendPeripheral(PeripheralChannel channel);
        void AppendPeripheral(PeripheralChannel channel, int time);

        /// <summary>
        /// cell is a plain int; model and level come from QrCodeModel and QrCodeLevel.
        /// </summary>
        void AppendQrCode(byte[] value, QrCodeModel model, QrCodeLevel level, int cell);
        void AppendQrCodeWithAbsolutePosition(byte[] value, QrCodeModel model, QrCodeLevel level, int cell, int position);
        void AppendQrCodeWithAlignment(byte[] value, QrCodeModel model, QrCodeLevel level, int cell, AlignmentPosition position);

        void AppendRaw(byte value);
        void AppendRaw(byte[] value);

        void AppendSound(SoundChannel channel);
        void AppendSound(SoundChannel channel, int repeat);

        void AppendUnderLine(bool underLine);
        void AppendUnderLine(byte[] value);

        void AppendUnitFeed(int unit);
        void AppendUnitFeed(byte[] value, int unit);

        /// <summary>
        /// Document and page mode calls are declared as Begin/End pairs; BeginPageMode takes a
        /// Rectangle and a rotation.
        /// </summary>
        void BeginDocument();
        void EndDocument();
        void BeginPageMode(Rectangle rectangle, BitmapConverterRotation rotation);
        void EndPageMode();

        /// <summary>
        /// Commands is read-only and typed as byte[]; it is the builder's single output member.
        /// </summary>
        byte[] Commands { get; }
    }
}
