// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings): hands on to the preferences store of the Xamarin.Essentials stand-in.
using Xamarin.Essentials;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        void AddOrUpdateValue(string key, bool value);
        void AddOrUpdateValue(string key, int value);
        void AddOrUpdateValue(string key, long value);
        void AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    internal class SettingsImplementation : ISettings
    {
        public bool GetValueOrDefault(string key, bool defaultValue) { return Preferences.Get(key, defaultValue); }
        public int GetValueOrDefault(string key, int defaultValue) { return Preferences.Get(key, defaultValue); }
        public long GetValueOrDefault(string key, long defaultValue) { return Preferences.Get(key, defaultValue); }
        public string GetValueOrDefault(string key, string defaultValue) { return Preferences.Get(key, defaultValue); }
        public void AddOrUpdateValue(string key, bool value) { Preferences.Set(key, value); }
        public void AddOrUpdateValue(string key, int value) { Preferences.Set(key, value); }
        public void AddOrUpdateValue(string key, long value) { Preferences.Set(key, value); }
        public void AddOrUpdateValue(string key, string value) { Preferences.Set(key, value); }
    }
}
