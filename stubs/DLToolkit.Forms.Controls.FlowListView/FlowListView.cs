// Stand-in for the DLToolkit.Forms.Controls.FlowListView package: a list of items laid out in columns (one row per item in the text host).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public IList FlowItemsSource { get => Get<IList>(); set { if (Set(value)) ItemsSource = value; } }
        public DataTemplate FlowColumnTemplate { get; set; }
        public double FlowColumnMinWidth { get; set; }
        public bool FlowUseAbsoluteLayoutInternally { get; set; }
        public BindingBase FlowGroupDisplayBinding { get => GroupDisplayBinding; set => GroupDisplayBinding = value; }
        public object FlowLastTappedItem { get; private set; }
        public event System.EventHandler<ItemTappedEventArgs> FlowItemTapped;

        protected override DataTemplate RowTemplate => FlowColumnTemplate;

        public override void TapRow(int index)
        {
            var row = Rows()[index];
            FlowLastTappedItem = row.Item;
            FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(row.Group, row.Item, index));
        }
    }

    public class FlowObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }
    }
}
