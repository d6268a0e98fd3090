// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): the element tree, layouts and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get { return parent; }
            set { parent = value; if (value != null) InheritContext(value.BindingContext); OnParentSet(); }
        }

        public string StyleId { get; set; }
        public string AutomationId { get; set; }
        public string ClassId { get; set; }

        protected virtual void OnParentSet() { }

        /// <summary>The elements this one holds, in order: its views, cells, items, gestures.</summary>
        internal virtual IEnumerable<Element> LogicalElements() { yield break; }

        internal override IEnumerable<BindableObject> ContextChildren() { return LogicalElements(); }

        public T FindByName<T>(string name) { return (T)FindByName(name); }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out var found) ? found : null;
            return null;
        }
    }

    /// <summary>An observable list that makes its owner the parent of what it holds.</summary>
    public class ElementCollection<T> : ObservableCollection<T>, ICollection<T>
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }

        bool ICollection<T>.Remove(T item) { return Remove(item ?? throw new ArgumentNullException(nameof(item))); }//as Forms' ObservableWrapper

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element e) e.Parent = owner;
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            if (item is Element e) e.Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is Element e) e.Parent = null;
            base.RemoveItem(index);
        }
    }

    public sealed class ResourceDictionary : Dictionary<string, object>
    {
        public void Add(Style style) { this[style.TargetType?.FullName ?? Guid.NewGuid().ToString()] = style; }
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class NavigableElement : Element
    {
        public INavigation Navigation => new NavigationProxy(this);
    }

    public class VisualElement : NavigableElement
    {
        public bool IsVisible { get => Get(true); set => Set(value); }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public double Opacity { get => Get(1.0); set => Set(value); }
        public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
        public Color Background { get => Get(Color.Default); set => Set(value); }
        public double HeightRequest { get => Get(-1.0); set => Set(value); }
        public double WidthRequest { get => Get(-1.0); set => Set(value); }
        public double MinimumHeightRequest { get; set; } = -1;
        public double MinimumWidthRequest { get; set; } = -1;
        public double AnchorX { get; set; } = 0.5;
        public double AnchorY { get; set; } = 0.5;
        public double Rotation { get; set; }
        public double Scale { get; set; } = 1;
        public bool InputTransparent { get; set; }
        public string Visual { get; set; }
        public Style Style { get; set; }
        public double Width => -1;
        public double Height => -1;
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public bool Focus() { IsFocused = true; Focused?.Invoke(this, new FocusEventArgs(this, true)); return true; }
        public void Unfocus() { IsFocused = false; Unfocused?.Invoke(this, new FocusEventArgs(this, false)); }
        public Task<bool> FadeTo(double opacity, uint length = 250, Easing easing = null) { Opacity = opacity; return Task.FromResult(true); }
    }

    public sealed class Easing { }

    public sealed class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement element, bool isFocused) { VisualElement = element; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class View : VisualElement
    {
        public View() { GestureRecognizers = new ElementCollection<IGestureRecognizer>(this); }
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        internal override IEnumerable<Element> LogicalElements() { return GestureRecognizers.OfType<Element>(); }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
        public bool IsClippedToBounds { get; set; }
        public void ForceLayout() { }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(Children); }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public sealed class RowDefinition
    {
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public sealed class ColumnDefinition
    {
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;

        public static void SetRow(BindableObject view, int value) { view.Attached["Grid.Row"] = value; }
        public static int GetRow(BindableObject view) { return view.Attached.TryGetValue("Grid.Row", out var v) ? (int)v : 0; }
        public static void SetColumn(BindableObject view, int value) { view.Attached["Grid.Column"] = value; }
        public static int GetColumn(BindableObject view) { return view.Attached.TryGetValue("Grid.Column", out var v) ? (int)v : 0; }
        public static void SetRowSpan(BindableObject view, int value) { view.Attached["Grid.RowSpan"] = value; }
        public static void SetColumnSpan(BindableObject view, int value) { view.Attached["Grid.ColumnSpan"] = value; }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get => Get<View>();
            set { var old = Content; if (Set(value)) { if (old != null) old.Parent = null; if (value != null) value.Parent = this; } }
        }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(new[] { Content }.Where(c => c != null)); }
    }

    public class Frame : ContentView
    {
        public float CornerRadius { get; set; }
        public bool HasShadow { get; set; }
        public Color BorderColor { get; set; }
    }

    public class ScrollView : ContentView
    {
        public ScrollOrientation Orientation { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public Task ScrollToAsync(double x, double y, bool animated) { return Task.CompletedTask; }
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) { return Task.CompletedTask; }
    }
}
