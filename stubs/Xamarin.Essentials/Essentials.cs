// Stand-in for the Xamarin.Essentials package: preferences in a JSON file in the data folder ($PRINETOR_HOME, default ~/.prinetor),
// what the platform would show elsewhere printed through the Forms host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    internal static class DataFolder
    {
        // Read each time, so that a test can switch the folder.
        internal static string Get()
        {
            string path = Environment.GetEnvironmentVariable("PRINETOR_HOME");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".prinetor");
            }
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Preferences
    {
        private static readonly object gate = new object();

        public static bool Get(string key, bool defaultValue) { return Read(key, defaultValue); }
        public static int Get(string key, int defaultValue) { return Read(key, defaultValue); }
        public static long Get(string key, long defaultValue) { return Read(key, defaultValue); }
        public static string Get(string key, string defaultValue) { return Read(key, defaultValue); }

        public static void Set(string key, bool value) { Write(key, JsonValue.Create(value)); }
        public static void Set(string key, int value) { Write(key, JsonValue.Create(value)); }
        public static void Set(string key, long value) { Write(key, JsonValue.Create(value)); }
        public static void Set(string key, string value) { Write(key, value == null ? null : JsonValue.Create(value)); }

        private static string FilePath()
        {
            return Path.Combine(DataFolder.Get(), "preferences.json");
        }

        private static JsonObject Load(string file)
        {
            if (!File.Exists(file))
            {
                return new JsonObject();
            }
            try
            {
                return JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        // A stored value of another type (or out of range) reads as the default.
        private static T Read<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                JsonNode node;
                T value;
                if (Load(FilePath()).TryGetPropertyValue(key, out node) && node is JsonValue stored && stored.TryGetValue(out value))
                {
                    return value;
                }
                return defaultValue;
            }
        }

        // Setting null removes the key.
        private static void Write(string key, JsonNode value)
        {
            lock (gate)
            {
                string file = FilePath();
                JsonObject all = Load(file);
                if (value == null)
                {
                    all.Remove(key);
                }
                else
                {
                    all[key] = value;
                }
                string temp = file + ".tmp";
                File.WriteAllText(temp, all.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, file, true);
            }
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                string path = Path.Combine(DataFolder.Get(), "files");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        Internet
    }

    public static class Connectivity
    {
        // The app's servers are reached on this machine: the network is always there.
        public static NetworkAccess NetworkAccess
        {
            get { return NetworkAccess.Internet; }
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }

    public enum PermissionStatus
    {
        Granted
    }

    // A desktop process may use its own folders: every permission is granted.
    public static class Permissions
    {
        public class StorageWrite
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Xamarin.Forms.TextHost.Print("open: " + uri);
            return Task.FromResult(true);
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(string text)
        {
            Xamarin.Forms.TextHost.Print("share: " + text);
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            Xamarin.Forms.TextHost.Print("share: " + request.File.FullPath + (string.IsNullOrEmpty(request.Title) ? "" : " (" + request.Title + ")"));
            return Task.CompletedTask;
        }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text)
        {
            Xamarin.Forms.TextHost.Print("speak: " + text);
            return Task.CompletedTask;
        }
    }

    public static class DeviceInfo
    {
        public static string Name
        {
            get { return Environment.MachineName; }
        }

        public static string Model
        {
            get { return Dmi("product_name", RuntimeInformation.OSArchitecture.ToString()); }
        }

        public static string Manufacturer
        {
            get { return Dmi("sys_vendor", RuntimeInformation.OSDescription); }
        }

        // The machine's own description where the system offers it.
        private static string Dmi(string name, string fallback)
        {
            try
            {
                string text = File.ReadAllText(Path.Combine("/sys/class/dmi/id", name)).Trim();
                return text.Length > 0 ? text : fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }

    public struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public static DevicePlatform Tizen { get; } = new DevicePlatform("Tizen");
        public static DevicePlatform macOS { get; } = new DevicePlatform("macOS");
    }

    public class FilePickerFileType
    {
        // The picker here has no chooser to filter.
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
        }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        private readonly string fullPath;

        internal FileResult(string fullPath)
        {
            this.fullPath = fullPath;
        }

        public string FileName
        {
            get { return Path.GetFileName(fullPath); }
        }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(fullPath));
        }
    }

    public static class FilePicker
    {
        // The host asks for the path of the file the user would pick; an empty answer or Cancel dismisses the picker.
        public static async Task<FileResult> PickAsync(PickOptions options)
        {
            var path = await Xamarin.Forms.Application.Current.MainPage.DisplayPromptAsync("pick", options?.PickerTitle);
            return string.IsNullOrWhiteSpace(path) ? null : new FileResult(path.Trim());
        }
    }
}
