// Stand-in for the Android platform (Mono.Android), namespaces Android.Graphics and Android.Text.
// Written from the callers in 001 and 003 (PlatformDepends.CreateBitmap); only the members they
// use, with the platform's signatures, drawn with SkiaSharp: StaticLayout wraps the text at the
// given width as Android does (at spaces, else inside a word), Canvas draws into the Bitmap's
// pixels, Compress writes a real PNG. The monospace typeface is DejaVu Sans Mono from Debian's
// fonts-dejavu-core (Skia's default typeface if that file is missing).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0,
	}

	public struct Color
	{
		readonly int argb;

		Color (int argb)
		{
			this.argb = argb;
		}

		public static Color White => new Color (unchecked ((int) 0xFFFFFFFF));

		internal SKColor ToSKColor () => new SKColor (unchecked ((uint) argb));
	}

	public class Typeface : Java.Lang.Object
	{
		const string MonospaceFile = "/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf";

		internal readonly SKTypeface SKTypeface;

		Typeface (SKTypeface typeface)
		{
			SKTypeface = typeface;
		}

		public static Typeface Monospace { get; } = new Typeface (File.Exists (MonospaceFile) ? SKTypeface.FromFile (MonospaceFile) : SKTypeface.Default);

		public static Typeface Create (Typeface family, TypefaceStyle style) => family;
	}

	public class Rect : Java.Lang.Object
	{
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}

	public class Paint : Java.Lang.Object
	{
		Typeface typeface;

		public Paint ()
		{
		}

		// Android's default text size.
		public virtual float TextSize { get; set; } = 12;

		public virtual Typeface SetTypeface (Typeface typeface)
		{
			this.typeface = typeface;
			return typeface;
		}

		/// <summary>
		/// The smallest rectangle, relative to the origin at the baseline, that encloses the
		/// characters text[start..end).
		/// </summary>
		public virtual void GetTextBounds (string text, int start, int end, Rect bounds)
		{
			using (var font = CreateFont ()) {
				SKRect r;
				font.MeasureText (text.Substring (start, end - start), out r);
				bounds.Left = (int) Math.Floor (r.Left);
				bounds.Top = (int) Math.Floor (r.Top);
				bounds.Right = (int) Math.Ceiling (r.Right);
				bounds.Bottom = (int) Math.Ceiling (r.Bottom);
			}
		}

		internal SKFont CreateFont () => new SKFont (typeface?.SKTypeface ?? SKTypeface.Default, TextSize);

		internal void CopyFrom (Paint paint)
		{
			TextSize = paint.TextSize;
			typeface = paint.typeface;
		}
	}

	public class Canvas : Java.Lang.Object
	{
		internal readonly SKCanvas SKCanvas;

		public Canvas (Bitmap bitmap)
		{
			SKCanvas = new SKCanvas (bitmap.SKBitmap);
		}

		public virtual void DrawColor (Color color)
		{
			SKCanvas.DrawColor (color.ToSKColor ());
		}

		public virtual void Translate (float dx, float dy)
		{
			SKCanvas.Translate (dx, dy);
		}
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		internal readonly SKBitmap SKBitmap;

		Bitmap (SKBitmap bitmap)
		{
			SKBitmap = bitmap;
		}

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException ("width and height must be > 0");
			return new Bitmap (new SKBitmap (new SKImageInfo (width, height, SKColorType.Rgba8888, SKAlphaType.Premul)));
		}

		/// <summary>
		/// Writes the pixels to the stream as PNG (the only format callers ask for).
		/// </summary>
		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			using (var image = SKImage.FromBitmap (SKBitmap))
			using (var data = image.Encode (SKEncodedImageFormat.Png, quality)) {
				if (data == null)
					return false;
				data.SaveTo (stream);
				return true;
			}
		}

		public sealed class Config : Java.Lang.Enum
		{
			Config () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer) {}

			public static Config Argb8888 { get; } = new Config ();
		}

		public sealed class CompressFormat : Java.Lang.Enum
		{
			CompressFormat () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer) {}

			public static CompressFormat Png { get; } = new CompressFormat ();
		}
	}
}

namespace Android.Text
{
	using Android.Graphics;

	public class TextPaint : Paint
	{
		public TextPaint (Paint p)
		{
			CopyFrom (p);
		}
	}

	public abstract class Layout : Java.Lang.Object
	{
		public virtual int Width => 0;

		public virtual int Height => 0;

		public virtual void Draw (Canvas canvas)
		{
		}

		public sealed class Alignment : Java.Lang.Enum
		{
			Alignment () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer) {}

			public static Alignment AlignNormal { get; } = new Alignment ();
		}
	}

	/// <summary>
	/// Text laid out in lines no wider than width: each paragraph (up to '\n') breaks after the
	/// last space that fits, or inside a word longer than the line. Lines are spacingmult times
	/// the font's ascent-to-descent height, plus spacingadd; black text, left aligned.
	/// </summary>
	public class StaticLayout : Layout
	{
		readonly TextPaint paint;
		readonly int width;
		readonly List<string> lines = new List<string> ();
		readonly float ascent, lineHeight;

		public StaticLayout (string source, TextPaint paint, int width, Layout.Alignment align, float spacingmult, float spacingadd, bool includepad)
		{
			this.paint = paint;
			this.width = width;
			using (var font = paint.CreateFont ()) {
				var metrics = font.Metrics;
				ascent = metrics.Ascent;
				lineHeight = (metrics.Descent - metrics.Ascent) * spacingmult + spacingadd;
				foreach (var paragraph in source.Split ('\n'))
					Break (paragraph, font);
			}
		}

		void Break (string paragraph, SKFont font)
		{
			var rest = paragraph;
			do {
				int end = rest.Length, lastBreak = -1;
				for (int i = 1; i <= rest.Length; i++) {
					if (rest [i - 1] == ' ')
						lastBreak = i;
					else if (font.MeasureText (rest.Substring (0, i).TrimEnd ()) > width) {
						end = lastBreak > 0 ? lastBreak : Math.Max (1, i - 1);
						break;
					}
				}
				lines.Add (rest.Substring (0, end));
				rest = rest.Substring (end);
			} while (rest.Length > 0);
		}

		public override int Width => width;

		public override int Height => (int) Math.Ceiling (lines.Count * lineHeight);

		public override void Draw (Canvas canvas)
		{
			using (var font = paint.CreateFont ())
			using (var ink = new SKPaint { Color = SKColors.Black, IsAntialias = true }) {
				for (int i = 0; i < lines.Count; i++)
					canvas.SKCanvas.DrawText (lines [i].TrimEnd (), 0, i * lineHeight - ascent, SKTextAlign.Left, font, ink);
			}
		}
	}
}
