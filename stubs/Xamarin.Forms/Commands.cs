// Stand-in for the Xamarin.Forms Android renderer: what the text host shows and what its commands do on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Xamarin.Forms
{
    static class Commands
    {
        static readonly Dictionary<string, Action<string[]>> actions = new Dictionary<string, Action<string[]>>
        {
            ["show"] = a => Show(),
            ["tap"] = a => Tap(a.Length > 1 && int.TryParse(a[^1], out int n) && Same(string.Join(" ", a.SkipLast(1))).Count() > 1 ? Same(string.Join(" ", a.SkipLast(1))).ElementAt(n) : Find(string.Join(" ", a), true)),
            ["type"] = a => TypeText(Named<InputView>(a[0]), a.Length > 1 ? string.Join(" ", a.Skip(1)) : ""),
            ["toggle"] = a => Toggle(a.Length == 2 && int.TryParse(a[1], out int row) && Find(a[0], false) is ItemsViewBase list ? Visible(list.Rows()[row].Content).FirstOrDefault(e => e is Switch || e is CheckBox) : Find(string.Join(" ", a), false)),
            ["pick"] = a => Named<Picker>(string.Join(" ", a.SkipLast(1))).SelectedIndex = int.Parse(a.Last()),
            ["date"] = a => Named<DatePicker>(a[0]).Date = DateTime.ParseExact(a[1], "yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["time"] = a => Named<TimePicker>(a[0]).Time = TimeSpan.ParseExact(a[1], "hh\\:mm", CultureInfo.InvariantCulture),
            ["slide"] = a => Named<Slider>(a[0]).Drag(double.Parse(a[1], CultureInfo.InvariantCulture)),
            ["row"] = a => Named<ItemsViewBase>(a[0]).TapRow(int.Parse(a[1])),
            ["menu"] = a => RowMenu(Named<ItemsViewBase>(a[0]), int.Parse(a[1]), string.Join(" ", a.Skip(2))),
            ["refresh"] = a => Refresh(Named<ItemsViewBase>(a[0])),
            ["back"] = a => Back(),
            ["flyout"] = a => { var f = Pages().OfType<FlyoutPage>().LastOrDefault() ?? throw new HostException("no side menu here"); f.IsPresented = !f.IsPresented; },
        };

        public static void Run(string verb, string rest)
        {
            if (!actions.TryGetValue(verb, out var action)) { TextHost.Print("unknown command: " + verb); return; }
            try { action(verb != "type" ? rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : rest.StartsWith("\"") ? rest.Substring(1).Split(new[] { "\" " }, 2, StringSplitOptions.None) : rest.Split(new[] { ' ' }, 2)); }
            catch (HostException ex) { TextHost.Print(ex.Message); }
            catch (IndexOutOfRangeException) { TextHost.Print("usage: " + verb + " ..."); }
            catch (ArgumentOutOfRangeException) { TextHost.Print("no such row or index"); }
            catch (FormatException) { TextHost.Print("bad value for " + verb); }
        }

        sealed class HostException : Exception { public HostException(string m) : base(m) { } }

        /// <summary>The pages shown now, outermost first.</summary>
        static List<Page> Pages()
        {
            var list = new List<Page>();
            for (var page = Application.Current?.Shown; page != null;)
            {
                list.Add(page);
                if (page is NavigationPage nav) page = nav.CurrentPage;
                else if (page is FlyoutPage flyout) page = flyout.Detail;
                else if (page is TabbedPage tabs) page = tabs.CurrentPage;
                else page = null;
            }
            return list;
        }

        /// <summary>Where commands look: the open flyout menu first, then the innermost page.</summary>
        static IEnumerable<Element> Scope()
        {
            var pages = Pages();
            foreach (var f in pages.OfType<FlyoutPage>().Where(f => f.IsPresented && f.Flyout != null)) yield return f.Flyout;
            if (pages.Count > 0) yield return pages.Last();
        }

        static IEnumerable<Element> Visible(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            if (e is ItemsViewBase items) items.Rows();
            foreach (var child in e.LogicalElements().ToList())
                foreach (var d in Visible(child)) yield return d;
        }

        static Element Find(string key, bool byText)
        {
            foreach (var root in Scope())
            {
                var all = Visible(root).ToList();
                var hit = all.FirstOrDefault(e => e.StyleId == key)
                    ?? all.FirstOrDefault(e => e.StyleId == null && e is InputView i && string.Equals(i.Placeholder, key, StringComparison.OrdinalIgnoreCase))
                    ?? all.FirstOrDefault(e => e.StyleId == null && e is Picker p && string.Equals(p.Title, key, StringComparison.OrdinalIgnoreCase))
                    ?? all.FirstOrDefault(e => e.StyleId == null && (e is InputView i && string.IsNullOrEmpty(i.Placeholder) || e is ItemsViewBase) && e.GetType().Name == key)
                    ?? all.FirstOrDefault(e => e.StyleId == null && (e is Switch || e is CheckBox) && e.Parent.LogicalElements().Any(l => l is Label && string.Equals(Text(l), key, StringComparison.OrdinalIgnoreCase)))
                    ?? (byText ? all.FirstOrDefault(e => string.Equals(Text(e), key, StringComparison.OrdinalIgnoreCase) && Tappable(e) != null) : null);
                if (hit != null) return hit;
            }
            var tab = Pages().OfType<TabbedPage>().SelectMany(t => t.Children).FirstOrDefault(p => byText && p.Title == key);
            if (tab != null) return tab;
            throw new HostException("not found: " + key);
        }

        /// <summary>The tappable views that show TEXT, in order: where several do, `tap TEXT N` taps the N-th (from 0).</summary>
        static IEnumerable<Element> Same(string text)
        {
            return Scope().SelectMany(Visible).Where(e => string.Equals(Text(e), text, StringComparison.OrdinalIgnoreCase) && Tappable(e) != null);
        }

        static T Named<T>(string name) where T : class
        {
            return Find(name, false) as T ?? throw new HostException(name + " is not a " + typeof(T).Name);
        }

        /// <summary>What a tap reaches: the element itself or its nearest ancestor that takes taps.</summary>
        static Element Tappable(Element e)
        {
            for (; e != null; e = e.Parent)
            {
                if (e is Button || e is ImageButton || e is MenuItem) return e;
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return e;
                if (e is Span s && s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return e;
                if (e is Page || e is Cell) return null;
            }
            return null;
        }

        static void Tap(Element found)
        {
            if (found is Page tab && found.Parent is TabbedPage tabs) { tabs.CurrentPage = tab; return; }
            var e = Tappable(found) ?? throw new HostException("nothing to tap there");
            if (e is VisualElement v && !v.IsEnabled) throw new HostException("disabled: " + e.StyleId);
            if (e is Button b) b.SendClicked();
            else if (e is ImageButton ib) ib.SendClicked();
            else if (e is MenuItem m) m.Activate();
            else
            {
                var gestures = e is Span span ? span.GestureRecognizers : ((View)e).GestureRecognizers;
                foreach (var g in gestures.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(e);
            }
        }

        static void TypeText(InputView input, string text)
        {
            input.Text = text;
            if (input is Entry entry) entry.SendCompleted();
            else if (input is Editor editor) editor.SendCompleted();
            else if (input is SearchBar search) search.OnSearchButtonPressed();
        }

        static void Toggle(Element e)
        {
            if (e is Switch s) s.IsToggled = !s.IsToggled;
            else if (e is CheckBox c) c.IsChecked = !c.IsChecked;
            else throw new HostException("not a switch");
        }

        static void RowMenu(ItemsViewBase list, int index, string text)
        {
            var content = list.Rows()[index].Content;
            var action = (content as Cell)?.ContextActions.FirstOrDefault(m => string.Equals(m.Text, text, StringComparison.OrdinalIgnoreCase));
            if (action != null) { action.Activate(); return; }
            var target = Visible(content).FirstOrDefault(e => (e.StyleId == text || string.Equals(Text(e), text, StringComparison.OrdinalIgnoreCase)) && Tappable(e) != null);
            var inner = Visible(content).OfType<CollectionView>().SelectMany(c => c.Rows().Select(r => (c, r))).FirstOrDefault(x => target == null && Visible(x.r.Content).Any(e => string.Equals(Text(e), text, StringComparison.OrdinalIgnoreCase)));
            if (inner.c != null) { inner.c.TapRow(inner.r.Index); return; }//an item of a collection inside the row
            Tap(target ?? throw new HostException("no menu entry: " + text));
        }

        static void Refresh(ItemsViewBase list)
        {
            if (list is ListView lv && lv.IsPullToRefreshEnabled) lv.BeginRefresh();
            else throw new HostException("pull to refresh is off");
        }

        static void Back()
        {
            var app = Application.Current;
            var pages = Pages();
            var open = pages.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            if (open != null) { open.IsPresented = false; return; }
            if (pages.Last().SendBackButtonPressed()) return;
            if (app.Modals.Count > 0) { app.Modals.Last().Navigation.PopModalAsync(); return; }
            var nav = pages.OfType<NavigationPage>().LastOrDefault(n => n.Stack.Count > 1);
            if (nav == null) throw new HostException("nothing to go back to");
            nav.Pop();
        }

        /// <summary>The text or value a view shows, or null.</summary>
        internal static string Text(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text ?? l.FormattedText?.ToString();
                case Span s: return s.Text;
                case Button b: return b.Text ?? b.ImageSource?.ToString();
                case ImageButton ib: return ib.Source?.ToString();
                case Image i: return i.Source?.ToString();
                case InputView input: return string.IsNullOrEmpty(input.Text) ? "(" + input.Placeholder + ")" : input.Text;
                case Switch sw: return sw.IsToggled ? "on" : "off";
                case CheckBox c: return c.IsChecked ? "[x]" : "[ ]";
                case Picker p: return p.Title + " = " + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Count ? p.TextAt(p.SelectedIndex) : "") + " {" + string.Join("|", Enumerable.Range(0, p.Count).Select(p.TextAt)) + "}";
                case DatePicker d: return d.Date.ToString("yyyy-MM-dd");
                case TimePicker t: return t.Time.ToString("hh\\:mm");
                case Slider sl: return sl.Value.ToString(CultureInfo.InvariantCulture) + " (" + sl.Minimum + ".." + sl.Maximum + ")";
                case ProgressBar pb: return Math.Round(pb.Progress * 100) + "%";
                case ActivityIndicator a: return a.IsRunning ? "running" : null;
                case MenuItem m: return m.Text;
                case TextCell tc: return tc.Text + (tc.Detail != null ? " | " + tc.Detail : "");
                default:
                    var source = e.GetType().GetProperty("Source")?.GetValue(e);
                    return source?.ToString();
            }
        }

        static void Show()
        {
            var sb = new StringBuilder();
            foreach (var page in Pages())
            {
                if (page is TabbedPage tabs) sb.AppendLine("tabs: " + string.Join(" ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
                if (page is FlyoutPage f && f.IsPresented && f.Flyout != null) { sb.AppendLine("flyout: " + f.Flyout.Title); Describe(f.Flyout, 1, sb); }
                if (page is ContentPage) { sb.AppendLine("== " + page.Title + " (" + page.GetType().Name + ") =="); Describe(page, 0, sb); }
            }
            foreach (var list in Scope().SelectMany(Visible).OfType<CollectionView>().ToList()) list.ReachedEnd();
            TextHost.Print(sb.ToString().TrimEnd());
        }

        static void Describe(Element e, int depth, StringBuilder sb)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            var pad = new string(' ', depth * 2);
            if (e is Page page)
            {
                var toolbar = page.ToolbarItems.Select(t => t.Text ?? t.StyleId).ToList();
                if (toolbar.Count > 0) sb.AppendLine(pad + "toolbar: " + string.Join(" | ", toolbar));
                if (page is ContentPage cp && cp.Content != null) Describe(cp.Content, depth, sb);
                return;
            }
            if (e is ItemsViewBase items)
            {
                var rows = items.Rows();
                sb.AppendLine(pad + Label(e) + " (" + rows.Count + " rows)");
                object group = null;
                foreach (var row in rows)
                {
                    if (items.IsGroupingEnabled && !ReferenceEquals(row.Group, group)) { group = row.Group; sb.AppendLine(pad + "  -- " + items.GroupTitle(group) + " --"); }
                    var actions = (row.Content as Cell)?.ContextActions.Select(m => m.Text).ToList();
                    sb.AppendLine(pad + "  [" + row.Index + "] " + RowText(row.Content) + (actions?.Count > 0 ? "  (menu: " + string.Join(", ", actions) + ")" : ""));
                }
                return;
            }
            var text = Text(e);
            var children = e.LogicalElements().Where(c => !(c is GestureRecognizer)).ToList();
            bool container = e is Layout || e is ScrollView || e is ContentView;
            if (text != null || (!container && children.Count > 0) || e.StyleId != null)
                if (!(e is FormattedString) && !(e is Span)) sb.AppendLine(pad + Label(e) + (text != null ? ": " + text : "") + (Tappable(e) == e && !(e is Button) ? " (tap)" : ""));
            if (e is Label) return;
            foreach (var child in children) Describe(child, container && e.StyleId == null ? depth : depth + 1, sb);
        }

        static string Label(Element e) { return (e.StyleId != null ? e.StyleId + " " : "") + e.GetType().Name; }

        static string RowText(Element content)
        {
            return content == null ? "" : string.Join(" | ", Visible(content).Where(e => !(e is Span) && !(e is MenuItem)).Select(Text).Where(t => !string.IsNullOrEmpty(t)));
        }
    }
}
