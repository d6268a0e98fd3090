// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): bindable objects, bindings, commands and value conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    /// <summary>Marks a property that Forms binds TwoWay by default.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TwoWayDefaultAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A property of a bindable object, named as its CLR property.</summary>
    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public static BindableProperty Named(string name) { return new BindableProperty { PropertyName = name }; }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, BindingExpression> bindings = new Dictionary<string, BindingExpression>();
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();
        object bindingContext;
        bool contextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return bindingContext; }
            set { contextSet = value != null; SetContext(value); }
        }

        internal void InheritContext(object value)
        {
            if (!contextSet) SetContext(value);
        }

        void SetContext(object value)
        {
            if (ReferenceEquals(bindingContext, value) && value != null) return;
            bindingContext = value;
            foreach (var b in bindings.Values.ToList()) b.Apply();
            OnBindingContextChanged();
            foreach (var child in ContextChildren()) child?.InheritContext(value);
            OnPropertyChanged(nameof(BindingContext));
        }

        internal virtual IEnumerable<BindableObject> ContextChildren() { yield break; }

        protected virtual void OnBindingContextChanged() { BindingContextChanged?.Invoke(this, EventArgs.Empty); }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected T Get<T>(T defaultValue = default(T), [CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out var v) ? (T)v : defaultValue;
        }

        internal void ClearValue(string name) { if (values.Remove(name)) OnPropertyChanged(name); }

        protected bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (bindings.TryGetValue(name, out var b) && b.ClearedBySet) { b.Detach(); bindings.Remove(name); }//as Forms: a value set in code replaces a OneWay binding
            if (values.TryGetValue(name, out var old) && Equals(old, value)) return false;
            values[name] = value;
            OnPropertyChanged(name);
            return true;
        }

        public void SetBinding(BindableProperty property, BindingBase binding) { SetBinding(property.PropertyName, binding); }

        public void SetBinding(string propertyName, BindingBase binding)
        {
            if (bindings.TryGetValue(propertyName, out var old)) old.Detach();
            var prop = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (prop == null) throw new ArgumentException("No property " + propertyName + " on " + GetType().Name);
            var expression = new BindingExpression(this, prop, (Binding)binding);
            bindings[propertyName] = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (bindings.TryGetValue(property.PropertyName, out var old)) { old.Detach(); bindings.Remove(property.PropertyName); }
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; } = ".";
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>One binding of a target property: follows the source path and, when TwoWay, writes back.</summary>
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly PropertyInfo property;
        readonly Binding binding;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        readonly HashSet<string> names = new HashSet<string>();
        object leafOwner;
        PropertyInfo leafProperty;
        bool updating;

        public BindingExpression(BindableObject target, PropertyInfo property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
            if (Mode == BindingMode.TwoWay || Mode == BindingMode.OneWayToSource) target.PropertyChanged += TargetChanged;
        }

        BindingMode Mode
        {
            get
            {
                if (binding.Mode != BindingMode.Default) return binding.Mode;
                return property.GetCustomAttribute<TwoWayDefaultAttribute>() != null ? BindingMode.TwoWay : BindingMode.OneWay;
            }
        }

        internal bool ClearedBySet => !updating && Mode == BindingMode.OneWay;

        public void Detach()
        {
            Unwatch();
            target.PropertyChanged -= TargetChanged;
        }

        void Unwatch()
        {
            foreach (var n in watched) n.PropertyChanged -= SourceChanged;
            watched.Clear();
            names.Clear();
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e) { if (string.IsNullOrEmpty(e.PropertyName) || names.Contains(e.PropertyName) || e.PropertyName == "Item[]") Apply(); }//as Forms: only a change of a property on the path

        public void Apply()
        {
            Unwatch();
            object current = binding.Source ?? target.BindingContext;
            leafOwner = null; leafProperty = null;
            var parts = (binding.Path ?? ".").Trim() == "." ? new string[0] : binding.Path.Trim().Split('.');
            int i = 0;
            for (; i < parts.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged npc && Mode != BindingMode.OneTime) { npc.PropertyChanged += SourceChanged; watched.Add(npc); names.Add(parts[i].Trim().Split('[')[0]); }
                var name = parts[i].Trim();
                object next = null;
                int bracket = name.IndexOf('[');
                if (bracket >= 0)
                {
                    var index = name.Substring(bracket + 1).TrimEnd(']');
                    var owner = bracket > 0 ? current.GetType().GetProperty(name.Substring(0, bracket))?.GetValue(current) : current;
                    if (owner is IList list && int.TryParse(index, out int n)) next = n < list.Count ? list[n] : null;
                    else if (owner is IDictionary dict) next = dict[index];
                }
                else
                {
                    var p = current.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    if (p == null) { target.ClearValue(property.Name); return; }//as Forms: a property not on the source gives the target its default value
                    if (i == parts.Length - 1) { leafOwner = current; leafProperty = p; }
                    next = p.GetValue(current);
                }
                current = next;
            }
            if (Mode == BindingMode.OneWayToSource) return;
            object value = current;
            if (binding.Converter != null && i == parts.Length) value = binding.Converter.Convert(value, property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (binding.StringFormat != null && value != null) value = string.Format(binding.StringFormat, value);
            updating = true;
            try { property.SetValue(target, ValueConverter.Convert(value, property.PropertyType)); }
            finally { updating = false; }
        }

        void TargetChanged(object sender, PropertyChangedEventArgs e)
        {
            if (updating || e.PropertyName != property.Name || leafProperty == null || !leafProperty.CanWrite) return;
            object value = property.GetValue(target);
            if (binding.Converter != null) value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            leafProperty.SetValue(leafOwner, ValueConverter.Convert(value, leafProperty.PropertyType));
        }
    }

    /// <summary>Converts XAML strings and bound values to a property's type.</summary>
    public static class ValueConverter
    {
        public static object Convert(object value, Type type)
        {
            if (value is IOnPlatform platform) value = platform.PlatformValue;
            if (type == typeof(object) || type == null) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null) return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (underlying != null) type = underlying;
            if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            var implicitOp = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => (m.Name == "op_Implicit") && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            if (value is string s) return FromString(s.Trim(), type);
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static object FromString(string s, Type type)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(bool)) return bool.Parse(s);
            if (type == typeof(double)) return NamedSize(s) ?? double.Parse(s, inv);
            if (type == typeof(int)) return int.Parse(s, inv);
            if (type == typeof(float)) return float.Parse(s, inv);
            if (type == typeof(long)) return long.Parse(s, inv);
            if (type.IsEnum) return Enum.Parse(type, s.Replace('|', ','), true);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (type == typeof(DateTime)) return DateTime.Parse(s, inv);
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(Color)) return Color.Parse(s);
            if (type == typeof(Thickness)) return Thickness.Parse(s);
            if (type == typeof(LayoutOptions)) return LayoutOptions.Parse(s);
            if (type == typeof(GridLength)) return GridLength.Parse(s);
            if (type == typeof(ImageSource)) return ImageSource.FromString(s);
            if (type == typeof(IItemsLayout)) return new ItemsLayout(s);
            if (type == typeof(Keyboard)) return new Keyboard(s);
            if (type == typeof(Font)) return new Font(s);
            return System.Convert.ChangeType(s, type, inv);
        }

        static double? NamedSize(string s)
        {
            switch (s)
            {
                case "Micro": return 10;
                case "Small": case "Caption": return 12;
                case "Default": case "Body": return 14;
                case "Medium": case "Subtitle": return 16;
                case "Large": case "Title": return 22;
                case "Header": return 14;
                default: return null;
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute) { this.execute = execute; }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) { this.execute = execute; this.canExecute = canExecute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) { return canExecute == null || canExecute(parameter); }
        public void Execute(object parameter) { execute(parameter); }
        public void ChangeCanExecute() { CanExecuteChanged?.Invoke(this, EventArgs.Empty); }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute((T)o)) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T)o), o => canExecute((T)o)) { }
    }
}
