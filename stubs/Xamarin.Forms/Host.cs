// Stand-in for the Xamarin.Forms Android renderer: a text host that runs the UI loop, shows the page as text and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class TextHost
    {
        static readonly UiLoop loop = new UiLoop();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly StringBuilder captured = new StringBuilder();
        static volatile bool quit;

        /// <summary>Where the host prints; tests may point it elsewhere.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        public static void Print(string line)
        {
            lock (captured)
            {
                captured.AppendLine(line);
                Out.WriteLine(line);
                Out.Flush();
            }
        }

        internal static void Post(Action action) { loop.Post(_ => action(), null); }

        public static void LoadApplication(Application application)
        {
            quit = false;
            // a new app: the old one's open dialogs are dismissed, and what waited on them ends first
            for (Dialog open; (open = Pending()) != null; Settle()) Post(() => open.Answer(""));
            Post(() => application.SendStart());
            Settle();
        }

        /// <summary>Runs commands from INPUT, one a line, until EOF or quit.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while (!quit && (line = input.ReadLine()) != null) Execute(line);
        }

        /// <summary>Carries out one command (or answers the open dialog) and returns what was printed meanwhile.</summary>
        public static string Execute(string line)
        {
            lock (captured) captured.Clear();
            Dialog open;
            lock (dialogs) open = dialogs.FirstOrDefault();
            if (open != null)
            {
                lock (dialogs) dialogs.Remove(open);
                Post(() => open.Answer(line));
            }
            else
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) return "";
                if (parts[0] == "wait") Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], CultureInfo.InvariantCulture)));
                else if (parts[0] == "quit") quit = true;
                else Post(() => Commands.Run(parts[0], parts.Length > 1 ? parts[1] : ""));
            }
            Settle();
            lock (captured) return captured.ToString();
        }

        internal static void Quit() { quit = true; }
        public static bool HasQuit => quit;

        /// <summary>Waits until the UI loop is idle and no event handler is still running, or a dialog waits for its answer.</summary>
        static void Settle()
        {
            var until = DateTime.UtcNow.AddSeconds(15);
            int quiet = 0;
            while (DateTime.UtcNow < until && quiet < 3)
            {
                Thread.Sleep(15);
                bool waiting;
                lock (dialogs) waiting = dialogs.Count > 0;
                quiet = loop.Idle && (loop.Operations == 0 || waiting) ? quiet + 1 : 0;
            }
        }

        internal static Task<string> Ask(string kind, string title, string message, string[] choices, string initial = null)
        {
            var dialog = new Dialog { Kind = kind, Choices = choices };
            lock (dialogs) dialogs.Add(dialog);
            Print(kind + ": " + string.Join(" - ", new[] { title, message, initial }.Where(s => !string.IsNullOrEmpty(s))) + "  [" + string.Join("] [", choices) + "]");
            return dialog.Result.Task;
        }

        static Dialog Pending()
        {
            lock (dialogs)
            {
                var open = dialogs.FirstOrDefault();
                dialogs.Remove(open);
                return open;
            }
        }

        sealed class Dialog
        {
            public string Kind;
            public string[] Choices;
            public readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>();

            public void Answer(string line)
            {
                line = line.Trim();
                var choice = Choices.FirstOrDefault(c => string.Equals(c, line, StringComparison.OrdinalIgnoreCase));
                if (Kind == "prompt") Result.SetResult(choice == Choices.Last() ? null : line);
                else if (Kind == "alert") Result.SetResult(choice ?? (line == "yes" ? Choices.First() : Choices.Last()));
                else Result.SetResult(choice);
            }
        }

        /// <summary>The single UI thread: a queue of work with its synchronization context.</summary>
        sealed class UiLoop : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            volatile bool busy;
            int operations;
            Thread thread;

            public bool Idle => queue.Count == 0 && !busy;
            public int Operations => operations;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    if (thread == null)
                    {
                        thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                        thread.Start();
                    }
                }
                queue.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override void OperationStarted() { Interlocked.Increment(ref operations); }
            public override void OperationCompleted() { Interlocked.Decrement(ref operations); }
            public override SynchronizationContext CreateCopy() { return this; }

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (d, state) in queue.GetConsumingEnumerable())
                {
                    busy = true;
                    try { d(state); }
                    catch (Exception ex) { Print("crash: " + ex.GetType().Name + ": " + ex.Message); }
                    finally { busy = false; }
                }
            }
        }
    }
}
