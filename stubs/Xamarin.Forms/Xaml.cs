// Stand-in for Xamarin.Forms.Xaml: builds a page's tree at run time from its embedded .xaml by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    public interface IOnPlatform { object PlatformValue { get; } }

    public sealed class On
    {
        public IList<string> Platform { get; set; } = new List<string>();
        public object Value { get; set; }
    }

    /// <summary>A value per platform; this host runs as Android.</summary>
    [ContentProperty("Platforms")]
    public sealed class OnPlatform<T> : IOnPlatform
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Android { get; set; }
        public T iOS { get; set; }
        public T WinPhone { get; set; }
        public T Default { get; set; }
        public object PlatformValue
        {
            get
            {
                var on = Platforms.FirstOrDefault(p => p.Platform.Contains(Device.RuntimePlatform));
                return on != null ? ValueConverter.Convert(on.Value, typeof(T)) : Android != null ? (object)Android : Default;
            }
        }
        public static implicit operator T(OnPlatform<T> onPlatform) { return (T)onPlatform.PlatformValue; }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions options) { XamlCompilationOptions = options; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension { object ProvideValue(IServiceProvider serviceProvider); }
    public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }

    public static class Extensions
    {
        static readonly Dictionary<string, string> sources = new Dictionary<string, string>();

        /// <summary>Builds VIEW's tree from the embedded .xaml whose x:Class is CALLINGTYPE.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            string text;
            lock (sources)
            {
                if (!sources.TryGetValue(callingType.FullName, out text))
                {
                    foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        {
                            var xaml = reader.ReadToEnd();
                            var cls = XDocument.Parse(xaml).Root.Attribute(XamlLoader.X + "Class")?.Value;
                            if (cls != null) sources[cls] = xaml;
                        }
                    }
                    if (!sources.TryGetValue(callingType.FullName, out text)) throw new InvalidOperationException("No XAML for " + callingType.FullName);
                }
            }
            new XamlLoader(view, assembly).Load(XDocument.Parse(text).Root);
            return view;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) { return element.FindByName<T>(name); }
    }

    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) { return ((XamlLoader.Context)serviceProvider).Resource(Key); }
    }

    public sealed class DynamicResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) { return ((XamlLoader.Context)serviceProvider).Resource(Key); }
    }

    public sealed class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var context = (XamlLoader.Context)serviceProvider;
            int dot = Member.LastIndexOf('.');
            var type = context.Loader.ResolveType(Member.Substring(0, dot), context.Node);
            var name = Member.Substring(dot + 1);
            var flags = BindingFlags.Public | BindingFlags.Static;
            return (object)type.GetField(name, flags)?.GetValue(null) ?? type.GetProperty(name, flags)?.GetValue(null);
        }
    }

    public sealed class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) { return ((XamlLoader.Context)serviceProvider).Loader.Names.TryGetValue(Name, out var v) ? v : null; }
    }

    /// <summary>Reads one XAML tree into objects: types from xmlns, attributes, property elements, content, events and markup extensions.</summary>
    sealed class XamlLoader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        readonly object root;
        readonly Assembly assembly;
        public readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public XamlLoader(object root, Assembly assembly) { this.root = root; this.assembly = assembly; }

        public sealed class Context : IServiceProvider
        {
            public XamlLoader Loader;
            public XElement Node;
            public object Target;
            public object GetService(Type serviceType) { return null; }

            public object Resource(string key)
            {
                for (var e = Target as Element; e != null; e = e.Parent)
                {
                    var resources = (e as VisualElement)?.Resources ?? (e as Application)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var found)) return found;
                }
                if (Loader.root is VisualElement r && r.Resources.TryGetValue(key, out var own)) return own;
                return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var app) ? app : null;
            }
        }

        public void Load(XElement node)
        {
            Fill(root, node);
            if (root is Element e) e.NameScope = Names;
        }

        public Type ResolveType(string qualified, XElement scope)
        {
            int colon = qualified.IndexOf(':');
            var ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            return ResolveType(ns, colon < 0 ? qualified : qualified.Substring(colon + 1), "");
        }

        Type ResolveType(XNamespace ns, string name, string generic)
        {
            string clr;
            if (ns.NamespaceName == FormsNs) clr = "Xamarin.Forms";
            else if (ns == X) clr = "System";
            else if (ns.NamespaceName.StartsWith("clr-namespace:")) clr = ns.NamespaceName.Substring(14).Split(';')[0];
            else if (ns.NamespaceName.StartsWith("using:")) clr = ns.NamespaceName.Substring(6);
            else throw new InvalidOperationException("Unknown xmlns " + ns);
            var candidates = new List<string> { clr + "." + name + generic, clr + "." + name + "Extension" };
            if (ns == X || ns.NamespaceName == FormsNs) candidates.Add("Xamarin.Forms.Xaml." + name + "Extension");
            var named = ns.NamespaceName.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9);
            foreach (var full in candidates)
                foreach (var a in Assemblies(named))
                {
                    var t = a.GetType(full);
                    if (t != null) return t;
                }
            throw new InvalidOperationException("Unknown type " + clr + "." + name);
        }

        IEnumerable<Assembly> Assemblies(string named)
        {
            yield return assembly;
            if (named != null) yield return Assembly.Load(named);
            yield return typeof(XamlLoader).Assembly;
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                Assembly a = null;
                try { a = Assembly.Load(name); } catch (Exception) { }
                if (a != null) yield return a;
            }
        }

        Type ResolveElementType(XElement node)
        {
            var args = node.Attribute(X + "TypeArguments")?.Value;
            if (args == null) return ResolveType(node.Name.Namespace, node.Name.LocalName, "");
            return ResolveType(node.Name.Namespace, node.Name.LocalName, "`1").MakeGenericType(ResolveType(args, node));
        }

        bool Ignorable(XNamespace ns, XElement scope)
        {
            var ignorable = scope.AncestorsAndSelf().Select(a => a.Attribute(XName.Get("Ignorable", "http://schemas.openxmlformats.org/markup-compatibility/2006"))).FirstOrDefault(a => a != null);
            if (ns.NamespaceName == "http://schemas.openxmlformats.org/markup-compatibility/2006") return true;
            return ignorable != null && ignorable.Value.Split(' ').Any(p => scope.GetNamespaceOfPrefix(p) == ns);
        }

        object Create(XElement node)
        {
            if (node.Name.LocalName == "DataTemplate" && node.Name.NamespaceName == FormsNs)
            {
                var body = node.Elements().FirstOrDefault();
                return new DataTemplate(() => new XamlLoader(root, assembly).CreateIn(body));
            }
            if (node.Name.Namespace == X && !node.HasElements)
                return ValueConverter.Convert(node.Value, ResolveType(X, node.Name.LocalName, ""));
            var type = ResolveElementType(node);
            var obj = Activator.CreateInstance(type);
            Fill(obj, node);
            return obj;
        }

        /// <summary>Builds a template's tree, with its own names.</summary>
        object CreateIn(XElement node)
        {
            var obj = Create(node);
            if (obj is Element e) e.NameScope = Names;
            return obj;
        }

        void Fill(object obj, XElement node)
        {
            foreach (var attr in node.Attributes())
            {
                if (attr.IsNamespaceDeclaration || Ignorable(attr.Name.Namespace, node)) continue;
                if (attr.Name.Namespace == X)
                {
                    if (attr.Name.LocalName == "Name")
                    {
                        Names[attr.Value] = obj;
                        if (obj is Element el && el.StyleId == null) el.StyleId = attr.Value;
                    }
                    continue;
                }
                SetMember(obj, attr.Name.LocalName, attr.Value, node);
            }
            var contentName = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            foreach (var child in node.Nodes())
            {
                if (child is XText text && !(child is XComment))
                {
                    if (text.Value.Trim().Length > 0 && contentName != null) SetMember(obj, contentName, text.Value.Trim(), node);
                    continue;
                }
                if (!(child is XElement ce) || Ignorable(ce.Name.Namespace, node)) continue;
                int dot = ce.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    var owner = ResolveType(ce.Name.Namespace, ce.Name.LocalName.Substring(0, dot), "");
                    var member = ce.Name.LocalName.Substring(dot + 1);
                    if (!owner.IsInstanceOfType(obj))
                    {
                        var attached = ce.Elements().Select(Create).FirstOrDefault();
                        owner.GetMethod("Set" + member)?.Invoke(null, new[] { obj, attached });
                        continue;
                    }
                    foreach (var item in ce.Elements()) AddOrSet(obj, member, item, ce);
                    continue;
                }
                if (obj is IDictionary dictionary)
                {
                    var value = Create(ce);
                    var key = ce.Attribute(X + "Key")?.Value ?? (value as Style)?.TargetType?.FullName;
                    dictionary[key] = value;
                    continue;
                }
                if (contentName != null) AddOrSet(obj, contentName, ce, node);
                else if (obj is IList list) list.Add(Create(ce));
            }
        }

        void AddOrSet(object obj, string member, XElement item, XElement scope)
        {
            var prop = obj.GetType().GetProperty(member);
            if (prop == null) throw new InvalidOperationException("No property " + member + " on " + obj.GetType().Name);
            var current = prop.GetValue(obj);
            var value = Create(item);
            if (current is IList list && !(value is IList && prop.CanWrite && prop.PropertyType.IsInstanceOfType(value)) && !(prop.PropertyType == typeof(IEnumerable) || prop.PropertyType == typeof(IList)))
            {
                list.Add(value is IOnPlatform p && !(value is On) ? p.PlatformValue : value);
                return;
            }
            if (current is ResourceDictionary dict && value is ResourceDictionary more) { foreach (var kv in more) dict[kv.Key] = kv.Value; return; }
            Assign(obj, prop, value);
        }

        void SetMember(object obj, string name, string text, XElement node)
        {
            var type = obj.GetType();
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(name.Substring(0, dot), node);
                var setter = owner.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
                if (setter == null) throw new InvalidOperationException("No attached property " + name);
                setter.Invoke(null, new[] { obj, ValueConverter.Convert(Value(text, node, obj), setter.GetParameters()[1].ParameterType) });
                return;
            }
            var ev = type.GetEvent(name);
            if (ev != null)
            {
                var method = root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (method == null) throw new InvalidOperationException("No handler " + text + " on " + root.GetType().Name);
                ev.AddEventHandler(obj, method.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, method) : Delegate.CreateDelegate(ev.EventHandlerType, root, method));
                return;
            }
            var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (prop == null) throw new InvalidOperationException("No property " + name + " on " + type.Name);
            Assign(obj, prop, Value(text, node, obj));
        }

        void Assign(object obj, PropertyInfo prop, object value)
        {
            if (value is BindingBase binding && !typeof(BindingBase).IsAssignableFrom(prop.PropertyType))
            {
                ((BindableObject)obj).SetBinding(prop.Name, binding);
                return;
            }
            if (prop.Name == "Platform" && obj is On o && value is string s) { o.Platform = s.Split(',').Select(p => p.Trim()).ToList(); return; }
            if (!prop.CanWrite)
            {
                if (prop.GetValue(obj) is IList list && value is IEnumerable items) { foreach (var i in items) list.Add(i); return; }
                throw new InvalidOperationException("Read-only property " + prop.Name);
            }
            prop.SetValue(obj, obj is On ? value : ValueConverter.Convert(value, prop.PropertyType));
        }

        /// <summary>An attribute's value: a markup extension's value, or the text.</summary>
        object Value(string text, XElement node, object target)
        {
            if (text.StartsWith("{}")) return text.Substring(2);
            if (!text.StartsWith("{")) return text;
            int pos = 0;
            return Extension(text, ref pos, node, target);
        }

        object Extension(string text, ref int pos, XElement node, object target)
        {
            pos++; // '{'
            int start = pos;
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != '}' && text[pos] != ',') pos++;
            var type = ResolveType(text.Substring(start, pos - start), node);
            var ext = Activator.CreateInstance(type);
            bool first = true;
            while (pos < text.Length && text[pos] != '}')
            {
                while (pos < text.Length && (char.IsWhiteSpace(text[pos]) || text[pos] == ',')) pos++;
                if (pos >= text.Length || text[pos] == '}') break;
                string key = null;
                int eq = FindTopLevel(text, pos, '=');
                int end = FindTopLevel(text, pos, ',');
                int close = FindTopLevel(text, pos, '}');
                int stop = Math.Min(end < 0 ? int.MaxValue : end, close < 0 ? int.MaxValue : close);
                if (eq >= 0 && eq < stop) { key = text.Substring(pos, eq - pos).Trim(); pos = eq + 1; while (char.IsWhiteSpace(text[pos])) pos++; }
                object value;
                if (text[pos] == '{') value = Extension(text, ref pos, node, target);
                else if (text[pos] == '\'')
                {
                    int q = text.IndexOf('\'', pos + 1);
                    value = text.Substring(pos + 1, q - pos - 1);
                    pos = q + 1;
                }
                else
                {
                    end = FindTopLevel(text, pos, ',');
                    close = FindTopLevel(text, pos, '}');
                    stop = Math.Min(end < 0 ? int.MaxValue : end, close < 0 ? text.Length : close);
                    value = text.Substring(pos, stop - pos).Trim();
                    pos = stop;
                }
                if (key == null && first)
                    key = type.GetCustomAttribute<ContentPropertyAttribute>()?.Name
                        ?? type.GetProperties().Select(p => p.Name).FirstOrDefault(n => n == "Path" || n == "Key" || n == "Member" || n == "Name" || n == "Text");
                first = false;
                var prop = type.GetProperty(key);
                prop.SetValue(ext, ValueConverter.Convert(value, prop.PropertyType));
            }
            pos++; // '}'
            var context = new Context { Loader = this, Node = node, Target = target };
            return ext is IMarkupExtension m ? m.ProvideValue(context) : ext;
        }

        static int FindTopLevel(string text, int pos, char c)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = pos; i < text.Length; i++)
            {
                if (text[i] == '\'') quoted = !quoted;
                else if (quoted) continue;
                else if (text[i] == '{') depth++;
                else if (text[i] == '}') { if (depth == 0) return c == '}' ? i : -1; depth--; }
                else if (depth == 0 && text[i] == c) return i;
            }
            return -1;
        }
    }
}
