// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): templates, cells, ListView and CollectionView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Func<object> load;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { load = loadTemplate; }
        public DataTemplate(Type type) { load = () => Activator.CreateInstance(type); }
        public virtual object CreateContent() { return load?.Invoke(); }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) { return OnSelectTemplate(item, container); }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
        protected Cell() { ContextActions = new ElementCollection<MenuItem>(this); }
        public IList<MenuItem> ContextActions { get; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Tapped;
        internal void OnTapped() { Tapped?.Invoke(this, EventArgs.Empty); }
        internal override IEnumerable<Element> LogicalElements() { return ContextActions; }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get => Get<View>();
            set { if (Set(value) && value != null) value.Parent = this; }
        }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(new[] { View }.Where(v => v != null)); }
    }

    public class TextCell : Cell
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public string Detail { get => Get<string>(); set => Set(value); }
    }

    /// <summary>One realised row of a list: its item, its group (when grouped) and the view or cell built from the template.</summary>
    public sealed class ListRow
    {
        public object Group { get; set; }
        public object Item { get; set; }
        public int Index { get; set; }
        public Element Content { get; set; }
    }

    /// <summary>Lists and collections: realises one templated element per item and keeps it while the item stays.</summary>
    public abstract class ItemsViewBase : View
    {
        readonly Dictionary<object, Element> realised = new Dictionary<object, Element>(ReferenceEqualityComparer.Instance);
        List<ListRow> lastRows = new List<ListRow>();

        public IEnumerable ItemsSource { get => Get<IEnumerable>(); set { if (Set(value)) realised.Clear(); } }
        public DataTemplate ItemTemplate { get; set; }
        public bool IsGroupingEnabled { get; set; }
        public BindingBase GroupDisplayBinding { get; set; }

        protected virtual DataTemplate RowTemplate => ItemTemplate;

        /// <summary>The rows now, in order; a grouped source gives its groups' items.</summary>
        public IReadOnlyList<ListRow> Rows()
        {
            var rows = new List<ListRow>();
            if (ItemsSource == null) return lastRows = rows;
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var entry in ItemsSource.Cast<object>().ToList())
            {
                if (IsGroupingEnabled && entry is IEnumerable group && !(entry is string))
                    foreach (var item in group.Cast<object>().ToList()) rows.Add(Realise(entry, item, rows.Count, seen));
                else rows.Add(Realise(null, entry, rows.Count, seen));
            }
            foreach (var gone in realised.Keys.Where(k => !seen.Contains(k)).ToList()) realised.Remove(gone);
            return lastRows = rows;
        }

        public string GroupTitle(object group)
        {
            var path = (GroupDisplayBinding as Binding)?.Path;
            return path == null ? group?.ToString() : group?.GetType().GetProperty(path)?.GetValue(group)?.ToString();
        }

        ListRow Realise(object group, object item, int index, HashSet<object> seen)
        {
            Element content = null;
            if (item != null)
            {
                seen.Add(item);
                if (!realised.TryGetValue(item, out content))
                {
                    var template = RowTemplate;
                    if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, this);
                    content = template?.CreateContent() as Element ?? new TextCell { Text = item.ToString() };
                    content.BindingContext = item;
                    content.Parent = this;
                    realised[item] = content;
                }
            }
            return new ListRow { Group = group, Item = item, Index = index, Content = content };
        }

        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(lastRows.Select(r => r.Content).Where(c => c != null)); }

        /// <summary>A tap on row INDEX, as the user's finger gives it.</summary>
        public abstract void TapRow(int index);
    }

    public class ListView : ItemsViewBase
    {
        public ListView() { }
        public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }
        public ListViewCachingStrategy CachingStrategy { get; set; }
        [TwoWayDefault]
        public object SelectedItem
        {
            get => Get<object>();
            set { if (Set(value)) ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value, IndexOf(value))); }
        }
        public bool HasUnevenRows { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public int RowHeight { get; set; } = -1;
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public Color SeparatorColor { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        [TwoWayDefault] public bool IsRefreshing { get => Get(false); set => Set(value); }
        public ICommand RefreshCommand { get; set; }
        public object Header { get; set; }
        public object Footer { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler Refreshing;

        int IndexOf(object item) { return Rows().FirstOrDefault(r => ReferenceEquals(r.Item, item))?.Index ?? -1; }

        public void BeginRefresh() { IsRefreshing = true; Refreshing?.Invoke(this, EventArgs.Empty); if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null); }
        public void EndRefresh() { IsRefreshing = false; }
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

        public override void TapRow(int index)
        {
            var row = Rows()[index];
            if (SelectionMode != SelectionMode.None) SelectedItem = row.Item;
            (row.Content as Cell)?.OnTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(row.Group, row.Item, index));
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class CollectionView : ItemsViewBase
    {
        public SelectionMode SelectionMode { get; set; }
        [TwoWayDefault]
        public object SelectedItem
        {
            get => Get<object>();
            set
            {
                var old = SelectedItem;
                if (Set(value))
                {
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }));
                    if (SelectionChangedCommand?.CanExecute(SelectionChangedCommandParameter) == true) SelectionChangedCommand.Execute(SelectionChangedCommandParameter);
                }
            }
        }
        public ICommand SelectionChangedCommand { get; set; }
        public object SelectionChangedCommandParameter { get; set; }
        public IItemsLayout ItemsLayout { get; set; }
        public int RemainingItemsThreshold { get; set; } = -1;
        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public object EmptyView { get; set; }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler RemainingItemsThresholdReached;
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }

        /// <summary>Shown to its end: the remaining items are within the threshold.</summary>
        internal void ReachedEnd()
        {
            if (RemainingItemsThreshold < 0 || Rows().Count == 0) return;
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            if (RemainingItemsThresholdReachedCommand?.CanExecute(null) == true) RemainingItemsThresholdReachedCommand.Execute(null);
        }

        public override void TapRow(int index)
        {
            if (SelectionMode != SelectionMode.None) SelectedItem = Rows()[index].Item;
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }
}
