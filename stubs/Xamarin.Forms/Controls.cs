// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): the controls the pages use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [ContentProperty("Text")]
    public class Label : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public FormattedString FormattedText { get => Get<FormattedString>(); set { if (Set(value) && value != null) value.Parent = this; } }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public TextDecorations TextDecorations { get; set; }
        public int MaxLines { get; set; } = -1;
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(new[] { FormattedText }.Where(f => f != null)); }
    }

    [ContentProperty("Spans")]
    public sealed class FormattedString : Element
    {
        public FormattedString() { Spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans { get; }
        internal override IEnumerable<Element> LogicalElements() { return Spans; }
        public override string ToString() { return string.Concat(Spans.Select(s => s.Text)); }
    }

    [ContentProperty("Text")]
    public sealed class Span : Element
    {
        public Span() { GestureRecognizers = new ElementCollection<IGestureRecognizer>(this); }
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get; set; }
        public TextDecorations TextDecorations { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public double FontSize { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        internal override IEnumerable<Element> LogicalElements() { return GestureRecognizers.OfType<Element>(); }
    }

    public class Button : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public ImageSource ImageSource { get => Get<ImageSource>(); set => Set(value); }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public int CornerRadius { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public void SendClicked()
        {
            Pressed?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class ImageButton : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public Aspect Aspect { get; set; }
        public int CornerRadius { get; set; }
        public event EventHandler Clicked;
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class Image : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public Aspect Aspect { get; set; }
        public bool IsLoading => false;
    }

    public abstract class InputView : View
    {
        public string Text
        {
            get => Get<string>();
            set { var old = Text; if (Set(value)) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value)); }
        }
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public Keyboard Keyboard { get; set; }
        public int MaxLength { get; set; } = int.MaxValue;
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public sealed class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class Entry : InputView
    {
        [TwoWayDefault] public new string Text { get => base.Text; set => base.Text = value; }
        public bool IsPassword { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    public class Editor : InputView
    {
        [TwoWayDefault] public new string Text { get => base.Text; set => base.Text = value; }
        public EditorAutoSizeOption AutoSize { get; set; }
        public event EventHandler Completed;
        public void SendCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    public class SearchBar : InputView
    {
        [TwoWayDefault] public new string Text { get => base.Text; set => base.Text = value; }
        public ICommand SearchCommand { get; set; }
        public object SearchCommandParameter { get; set; }
        public event EventHandler SearchButtonPressed;
        public void OnSearchButtonPressed()
        {
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
            if (SearchCommand != null && SearchCommand.CanExecute(SearchCommandParameter ?? Text)) SearchCommand.Execute(SearchCommandParameter ?? Text);
        }
    }

    public class Switch : View
    {
        [TwoWayDefault]
        public bool IsToggled { get => Get(false); set { if (Set(value)) Toggled?.Invoke(this, new ToggledEventArgs(value)); } }
        public Color OnColor { get; set; }
        public Color ThumbColor { get; set; }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public sealed class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckBox : View
    {
        [TwoWayDefault]
        public bool IsChecked { get => Get(false); set { if (Set(value)) CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value)); } }
        public Color Color { get; set; }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public sealed class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Slider : View
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        [TwoWayDefault]
        public double Value { get => Get(0.0); set { var old = Value; if (Set(Math.Max(Minimum, Math.Min(Maximum, value)))) ValueChanged?.Invoke(this, new ValueChangedEventArgs(old, Value)); } }
        public Color MinimumTrackColor { get; set; }
        public Color MaximumTrackColor { get; set; }
        public Color ThumbColor { get; set; }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
        public event EventHandler DragStarted;
        public event EventHandler DragCompleted;
        internal void Drag(double value) { DragStarted?.Invoke(this, EventArgs.Empty); Value = value; DragCompleted?.Invoke(this, EventArgs.Empty); }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; }
        public double NewValue { get; }
    }

    public class Picker : View
    {
        public string Title { get; set; }
        public Color TitleColor { get; set; }
        public Color TextColor { get; set; }
        public IList<string> Items { get; } = new List<string>();
        public IList ItemsSource
        {
            get => Get<IList>();
            set { if (!Set(value)) return; Items.Clear(); if (value != null) foreach (var i in Enumerable.Range(0, value.Count)) Items.Add(TextAt(i)); }
        }
        public BindingBase ItemDisplayBinding { get; set; }
        [TwoWayDefault]
        public int SelectedIndex
        {
            get => Get(-1);
            set { if (Set(value)) { Set(value >= 0 && value < Count ? (ItemsSource != null ? ItemsSource[value] : Items[value]) : null, nameof(SelectedItem)); SelectedIndexChanged?.Invoke(this, EventArgs.Empty); } }
        }
        [TwoWayDefault]
        public object SelectedItem
        {
            get => Get<object>();
            set => SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(value) : Items.IndexOf(value as string);
        }
        internal int Count => ItemsSource?.Count ?? Items.Count;
        internal string TextAt(int i)
        {
            if (ItemsSource == null) return Items[i];
            var item = ItemsSource[i];
            var path = (ItemDisplayBinding as Binding)?.Path;
            return path == null ? item?.ToString() : item?.GetType().GetProperty(path)?.GetValue(item)?.ToString();
        }
        public event EventHandler SelectedIndexChanged;
    }

    public class DatePicker : View
    {
        [TwoWayDefault]
        public DateTime Date { get => Get(DateTime.Today); set { var old = Date; if (Set(value.Date)) DateSelected?.Invoke(this, new DateChangedEventArgs(old, value.Date)); } }
        public DateTime MinimumDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime MaximumDate { get; set; } = new DateTime(2100, 12, 31);
        public string Format { get; set; }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public sealed class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class TimePicker : View
    {
        [TwoWayDefault] public TimeSpan Time { get => Get(TimeSpan.Zero); set => Set(value); }
        public string Format { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get => Get(false); set => Set(value); }
        public Color Color { get; set; }
    }

    public class ProgressBar : View
    {
        public double Progress { get => Get(0.0); set => Set(Math.Max(0, Math.Min(1, value))); }
        public Color ProgressColor { get; set; }
        public Task<bool> ProgressTo(double value, uint length, Easing easing) { Progress = value; return Task.FromResult(true); }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler Tapped;
        public void SendTapped(object sender)
        {
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public class MenuItem : Element
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public ImageSource IconImageSource { get => Get<ImageSource>(); set => Set(value); }
        public bool IsDestructive { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Clicked;
        public void Activate()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; IconImageSource = icon; Order = order; Priority = priority;
            Clicked += (s, e) => activated();
        }
        public string Name { get => Text; set => Text = value; }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
        public event EventHandler Activated { add { Clicked += value; } remove { Clicked -= value; } }
    }
}
