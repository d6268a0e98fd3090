// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): pages, navigation, dialogs, Application, Device and DependencyService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        bool appearing;

        public Page() { ToolbarItems = new ElementCollection<ToolbarItem>(this); }
        public string Title { get => Get<string>(); set => Set(value); }
        public ImageSource IconImageSource { get; set; }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public ImageSource BackgroundImageSource { get; set; }
        public Thickness Padding { get; set; }
        public bool IsBusy { get => Get(false); set => Set(value); }
        public IList<ToolbarItem> ToolbarItems { get; }
        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() { return false; }
        public bool SendBackButtonPressed() { return OnBackButtonPressed(); }

        internal bool IsAppearing => appearing;
        internal virtual IEnumerable<Page> ShownChildren() { yield break; }
        internal override IEnumerable<Element> LogicalElements() { return ToolbarItems; }

        internal void SendAppearing()
        {
            if (appearing) return;
            appearing = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var child in ShownChildren().ToList()) child.SendAppearing();
        }

        internal void SendDisappearing()
        {
            if (!appearing) return;
            appearing = false;
            foreach (var child in ShownChildren().ToList()) child.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public async Task DisplayAlert(string title, string message, string cancel)
        {
            await TextHost.Ask("alert", title, message, new[] { cancel });
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await TextHost.Ask("alert", title, message, new[] { accept, cancel }) == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var choices = new[] { destruction }.Concat(buttons ?? new string[0]).Concat(new[] { cancel }).Where(c => c != null).Distinct().ToArray();
            return TextHost.Ask("choose", title, null, choices);
        }

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
        {
            return TextHost.Ask("prompt", title, message, new[] { accept, cancel }, initialValue);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get => Get<View>();
            set { if (Set(value) && value != null) value.Parent = this; }
        }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(new[] { Content }.Where(c => c != null)); }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    /// <summary>The navigation of an element: its nearest NavigationPage, and the application's modal stack.</summary>
    sealed class NavigationProxy : INavigation
    {
        readonly Element owner;
        public NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
        }

        static List<Page> Modals => Application.Current.Modals;
        public IReadOnlyList<Page> NavigationStack { get { try { return Nav.Stack.ToList(); } catch (InvalidOperationException) { return new List<Page>(); } } }
        public IReadOnlyList<Page> ModalStack => Modals.ToList();
        public Task PushAsync(Page page) { return Nav.Push(page); }
        public Task PushAsync(Page page, bool animated) { return Nav.Push(page); }
        public Task<Page> PopAsync() { return Nav.Pop(); }
        public Task<Page> PopAsync(bool animated) { return Nav.Pop(); }
        public Task PopToRootAsync() { return Nav.PopToRoot(); }
        public Task PopToRootAsync(bool animated) { return Nav.PopToRoot(); }
        public Task PushModalAsync(Page page, bool animated) { return PushModalAsync(page); }
        public Task<Page> PopModalAsync(bool animated) { return PopModalAsync(); }
        public void InsertPageBefore(Page page, Page before) { Nav.Insert(page, before); }
        public void RemovePage(Page page) { Nav.Remove(page); }

        public Task PushModalAsync(Page page)
        {
            Application.Current.Shown?.SendDisappearing();
            page.Parent = Application.Current;
            Modals.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = Modals[Modals.Count - 1];
            Modals.RemoveAt(Modals.Count - 1);
            page.SendDisappearing();
            Application.Current.Shown?.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Stack.Add(root); root.Parent = this; }
        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        public static void SetHasNavigationBar(BindableObject page, bool value) { page.Attached["NavigationPage.HasNavigationBar"] = value; }
        public static void SetHasBackButton(BindableObject page, bool value) { page.Attached["NavigationPage.HasBackButton"] = value; }

        internal override IEnumerable<Page> ShownChildren() { return Stack.Count == 0 ? new Page[0] : new[] { CurrentPage }; }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(Stack); }

        public Task PushAsync(Page page) { return Push(page); }
        public Task<Page> PopAsync() { return Pop(); }
        public Task PopToRootAsync() { return PopToRoot(); }

        internal Task Push(Page page)
        {
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            var old = CurrentPage;
            page.Parent = this;
            Stack.Add(page);
            if (IsAppearing) { old?.SendDisappearing(); page.SendAppearing(); }
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (Stack.Count < 2) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            Stack.RemoveAt(Stack.Count - 1);
            page.SendDisappearing();
            if (IsAppearing) CurrentPage.SendAppearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        internal async Task PopToRoot()
        {
            while (Stack.Count > 1) await Pop();
        }

        /// <summary>Puts PAGE below BEFORE; as in Forms, PAGE must not be in the stack already.</summary>
        internal void Insert(Page page, Page before)
        {
            int at = Stack.IndexOf(before);
            if (at < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (Stack.Contains(page)) throw new ArgumentException("Cannot insert page which is already in the navigation stack", nameof(page));
            page.Parent = this;
            Stack.Insert(Stack.IndexOf(before), page);
        }

        internal void Remove(Page page)
        {
            if (!Stack.Contains(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page", nameof(page));
            if (page == CurrentPage) { Pop(); return; }
            Stack.Remove(page);
            page.SendDisappearing();
        }
    }

    public sealed class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page; }
        public Page Page { get; }
    }

    public class FlyoutPage : Page
    {
        public Page Flyout { get => Get<Page>(); set { if (Set(value) && value != null) value.Parent = this; } }
        public Page Detail
        {
            get => Get<Page>();
            set
            {
                var old = Detail;
                if (!Set(value)) return;
                if (IsAppearing) old?.SendDisappearing();
                if (value != null) { value.Parent = this; if (IsAppearing) value.SendAppearing(); }
            }
        }
        public bool IsPresented { get => Get(false); set { if (Set(value)) IsPresentedChanged?.Invoke(this, EventArgs.Empty); } }
        public FlyoutLayoutBehavior FlyoutLayoutBehavior { get; set; }
        public bool IsGestureEnabled { get; set; } = true;
        public event EventHandler IsPresentedChanged;
        internal override IEnumerable<Page> ShownChildren() { return new[] { Flyout, Detail }.Where(p => p != null); }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(ShownChildren()); }
    }

    public class MultiPage<T> : Page where T : Page
    {
        public MultiPage() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; }
        public T CurrentPage
        {
            get => Get<T>() ?? Children.FirstOrDefault();
            set
            {
                var old = CurrentPage;
                if (!Set(value)) return;
                if (IsAppearing) { old?.SendDisappearing(); value?.SendAppearing(); }
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler CurrentPageChanged;
        internal override IEnumerable<Page> ShownChildren() { return new Page[] { CurrentPage }.Where(p => p != null); }
        internal override IEnumerable<Element> LogicalElements() { return base.LogicalElements().Concat(Children); }
    }

    [ContentProperty("Children")]
    public class TabbedPage : MultiPage<Page>
    {
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
    }

    public class Application : Element
    {
        static Application current;
        internal readonly List<Page> Modals = new List<Page>();

        public Application() { current = this; }
        public static Application Current { get => current; set => current = value; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public Task SavePropertiesAsync() { return Task.CompletedTask; }

        public Page MainPage
        {
            get => Get<Page>();
            set
            {
                var old = MainPage;
                if (!Set(value)) return;
                if (old != null && Modals.Count == 0) old.SendDisappearing();
                if (value != null) { value.Parent = this; if (Started && Modals.Count == 0) value.SendAppearing(); }
            }
        }

        internal bool Started { get; private set; }
        /// <summary>The page on top: the last modal page, else the main page.</summary>
        internal Page Shown => Modals.Count > 0 ? Modals[Modals.Count - 1] : MainPage;
        internal override IEnumerable<Element> LogicalElements() { return new Element[] { MainPage }.Concat(Modals).Where(p => p != null); }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart() { Started = true; OnStart(); Shown?.SendAppearing(); }
        internal void SendSleep() { OnSleep(); }
        internal void SendResume() { OnResume(); }
        public void Quit() { TextHost.Quit(); }
    }

    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string UWP = "UWP";
        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static void BeginInvokeOnMainThread(Action action) { TextHost.Post(action); }
        public static void OpenUri(Uri uri) { TextHost.Print("open: " + uri); }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class { Register<T, T>(); }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (types) { types[typeof(T)] = typeof(TImpl); instances.Remove(typeof(T)); }
        }

        public static T Get<T>(DependencyFetchTarget target = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (types)
            {
                var impl = types.TryGetValue(typeof(T), out var t) ? t : types.Values.FirstOrDefault(v => typeof(T).IsAssignableFrom(v));
                if (impl == null) return null;
                if (target == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl);
                if (!instances.TryGetValue(typeof(T), out var instance)) instances[typeof(T)] = instance = Activator.CreateInstance(impl);
                return (T)instance;
            }
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static void Init() { IsInitialized = true; }
    }
}
