// Stand-in for the Android platform (Mono.Android), namespaces Android.Graphics and Android.Text:
// compile surface only. Written from the callers in 001 and 003 (PlatformDepends.CreateBitmap);
// only the members they use, with the platform's signatures so they can later be backed by
// SkiaSharp. For now nothing is measured or drawn: sizes are 0 and Compress writes nothing.
using System;
using System.IO;
using Android.Runtime;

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
	}

	public class Typeface : Java.Lang.Object
	{
		public static Typeface Monospace { get; } = new Typeface ();

		public static Typeface Create (Typeface family, TypefaceStyle style) => family;
	}

	public class Rect : Java.Lang.Object
	{
	}

	public class Paint : Java.Lang.Object
	{
		public Paint ()
		{
		}

		public virtual float TextSize { get; set; }

		public virtual Typeface SetTypeface (Typeface typeface) => typeface;

		public virtual void GetTextBounds (string text, int start, int end, Rect bounds)
		{
		}
	}

	public class Canvas : Java.Lang.Object
	{
		public Canvas (Bitmap bitmap)
		{
		}

		public virtual void DrawColor (Color color)
		{
		}

		public virtual void Translate (float dx, float dy)
		{
		}
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		public static Bitmap CreateBitmap (int width, int height, Config config) => new Bitmap ();

		public bool Compress (CompressFormat format, int quality, Stream stream) => false;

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

	public class StaticLayout : Layout
	{
		public StaticLayout (string source, TextPaint paint, int width, Layout.Alignment align, float spacingmult, float spacingadd, bool includepad)
		{
		}
	}
}
