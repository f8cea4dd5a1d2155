/*
 * Supplies platform values to shared code: the app assembly's version string and a PNG image of
 * text. CreateBitmap picks a monospace font size from the language and paper size. It wraps the
 * text in a StaticLayout whose width is the paper size's numeric enum value and draws it on a
 * white bitmap sized exactly to the layout. The encoded PNG is returned as a stream positioned at
 * its start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.Graphics;
using Android.Text;
using BrineRex.Peripherals;

namespace BrineRex.Droid.Helpers
{
    internal class PlatformDepends : IPlatformDepends
    {
        public string GetExecutingAssembly()
        {
            return typeof(PlatformDepends).GetTypeInfo().Assembly.GetName().Version.ToString();
        }

        public Stream CreateBitmap(string text, LanguageIndex languageIndex, PaperSizeIndex paperSizeIndex)
        {
            var fontSizes = new Dictionary<LanguageIndex, Dictionary<PaperSizeIndex, int>>
            {
                {
                    LanguageIndex.ENGLISH, new Dictionary<PaperSizeIndex, int>
                    {
                        {PaperSizeIndex.SMALL, 22},
                        {PaperSizeIndex.MEDIUM, 25},
                        {PaperSizeIndex.LARGE, 23},
                        {PaperSizeIndex.BODY, 24}
                    }
                },
                {
                    LanguageIndex.SPANISH, new Dictionary<PaperSizeIndex, int>
                    {
                        {PaperSizeIndex.SMALL, 22},
                        {PaperSizeIndex.MEDIUM, 24},
                        {PaperSizeIndex.LARGE, 24},
                        {PaperSizeIndex.BODY, 24}
                    }
                }
            };

            // Sizes are looked up by language, then by paper size, so ENGLISH with MEDIUM gives
            // 25. A language or size missing from the table throws KeyNotFoundException.
            Paint paint = new Paint
            {
                TextSize = fontSizes[languageIndex][paperSizeIndex]
            };
            var typeface = Typeface.Create(Typeface.Monospace, TypefaceStyle.Normal);
            paint.SetTypeface(typeface);
            var r = new Rect();
            paint.GetTextBounds(text, 0, text.Length, r);
            
            var textPaint = new TextPaint(paint);
            // The enum value itself is used as the wrap width in pixels. Line spacing uses
            // multiplier 1 with no extra spacing.
            var sl = new StaticLayout(text, textPaint, (int) paperSizeIndex, Layout.Alignment.AlignNormal, 1, 0, false);
            var bitmap = Android.Graphics.Bitmap.CreateBitmap(sl.Width, sl.Height, Android.Graphics.Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            canvas.DrawColor(Color.White);
            canvas.Translate(0, 0);
            sl.Draw(canvas);
            var s = new MemoryStream();
            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, s);
            // Rewinding lets the caller read the PNG from its first byte.
            s.Seek(0, SeekOrigin.Begin);
            return s;
        }
    }
}
