// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): value types and enums that the pages set; they are parsed and kept.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextAlignment { Start, Center, End }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
    public enum SelectionMode { None, Single, Multiple }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum LayoutAlignment { Start, Center, End, Fill }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum FlyoutLayoutBehavior { Default, SplitOnLandscape, Split, Popover, SplitOnPortrait }
    public enum EditorAutoSizeOption { Disabled, TextChanges }

    public struct Color
    {
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; IsDefault = false; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault { get; private set; }
        public static Color Default => new Color { IsDefault = true };
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(1, 1, 1);
        public static Color Red => new Color(1, 0, 0);
        public static Color Gray => new Color(0.5, 0.5, 0.5);

        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6) v |= 0xFF000000;
            return new Color(((v >> 16) & 0xFF) / 255.0, ((v >> 8) & 0xFF) / 255.0, (v & 0xFF) / 255.0, ((v >> 24) & 0xFF) / 255.0);
        }

        public static Color Parse(string s)
        {
            if (s.StartsWith("#")) return FromHex(s);
            if (s == "Default") return Default;
            var known = System.Drawing.Color.FromName(s);
            return known.IsKnownColor ? new Color(known.R / 255.0, known.G / 255.0, known.B / 255.0, known.A / 255.0) : Default;
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static Thickness Parse(string s)
        {
            var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
        public static implicit operator Thickness(double uniform) { return new Thickness(uniform); }
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public static LayoutOptions Parse(string s)
        {
            bool expands = s.EndsWith("AndExpand");
            return new LayoutOptions((LayoutAlignment)Enum.Parse(typeof(LayoutAlignment), expands ? s.Substring(0, s.Length - 9) : s), expands);
        }
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public static GridLength Parse(string s)
        {
            if (s == "Auto") return Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
        public static implicit operator GridLength(double value) { return new GridLength(value); }
    }

    public sealed class Font
    {
        public Font(string description) { Description = description; }
        public string Description { get; }
    }

    public sealed class Keyboard
    {
        public Keyboard(string name) { Name = name; }
        public string Name { get; }
        public static Keyboard Default => new Keyboard("Default");
        public static Keyboard Numeric => new Keyboard("Numeric");
        public static Keyboard Email => new Keyboard("Email");
        public static Keyboard Url => new Keyboard("Url");
        public static Keyboard Text => new Keyboard("Text");
    }

    public interface IItemsLayout { }

    public sealed class ItemsLayout : IItemsLayout
    {
        public ItemsLayout(string description) { Description = description; }
        public string Description { get; }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) { return new FileImageSource { File = file }; }
        public static ImageSource FromUri(Uri uri) { return new UriImageSource { Uri = uri }; }
        public static ImageSource FromStream(Func<Stream> stream) { return new StreamImageSource { Stream = t => Task.FromResult(stream()) }; }
        public static ImageSource FromString(string s)
        {
            return Uri.TryCreate(s, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(s);
        }
        public static implicit operator ImageSource(string source) { return source == null ? null : FromString(source); }
        public static implicit operator ImageSource(Uri uri) { return uri == null ? null : FromUri(uri); }
        public virtual bool IsEmpty => false;
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() { return File; }
        public static implicit operator FileImageSource(string file) { return new FileImageSource { File = file }; }
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; }
        public TimeSpan CacheValidity { get; set; }
        public override string ToString() { return Uri?.ToString(); }
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() { return "(stream)"; }
    }
}
