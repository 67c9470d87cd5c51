// Part of the headless platform: one started app on the stand-in phone, and the user's hands on it. The Host
// and the tests start and drive the apps through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Starts an app on a fresh headless platform with its own UI thread and data folder, and drives it from
    /// another thread: every action runs on the UI thread and then waits until the app is idle again. One
    /// session at a time per process (Forms keeps static state).
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly Dictionary<string, string> savedVariables = new Dictionary<string, string>();
        private readonly bool ownsDataFolder;

        private AppSession(SessionOptions options)
        {
            Options = options;
            ownsDataFolder = options.DataFolder == null;
            DataFolder = Path.GetFullPath(options.DataFolder ?? Path.Combine(Path.GetTempPath(), "headless-" + Guid.NewGuid().ToString("N")));
            // The phone's app folders: SpecialFolder.Personal (the files of 001, 003 and 004) is HOME/Documents
            // on Linux, and the XDG folders would otherwise follow the user's own settings.
            Directory.CreateDirectory(Path.Combine(DataFolder, "tmp"));
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            SetVariable("HOME", DataFolder);
            SetVariable("TMPDIR", Path.Combine(DataFolder, "tmp"));
            SetVariable("XDG_CONFIG_HOME", Path.Combine(DataFolder, ".config"));
            SetVariable("XDG_DATA_HOME", Path.Combine(DataFolder, ".local", "share"));
            SetVariable(Geolocation.LocationVariable, options.Location);
            Ui = new UiThread { RethrowErrors = options.RethrowErrors };
        }

        public SessionOptions Options { get; }

        public UiThread Ui { get; }

        public HeadlessPlatform Platform { get; private set; }

        public Screen Screen { get; private set; }

        public Application App { get; private set; }

        /// <summary>The app's data folder: the home folder while the session runs (the app's files in its Documents).</summary>
        public string DataFolder { get; }

        /// <summary>The open dialog on top, or null.</summary>
        public Dialog Dialog => Platform.Dialog;

        /// <summary>The page the user sees: the innermost page shown.</summary>
        public Page CurrentPage => Ui.Invoke(() => Platform.ShownPages().LastOrDefault());

        /// <summary>
        /// Does what a phone does at an app's launch: Forms.Init, the head's registrations
        /// (<see cref="SessionOptions.Register"/>), creating the app, showing its main page and OnStart.
        /// Returns when the app is idle.
        /// </summary>
        public static AppSession Start(Func<Application> createApp, SessionOptions options = null)
        {
            var session = new AppSession(options ?? new SessionOptions());
            try
            {
                session.Ui.Invoke(() =>
                {
                    session.Platform = HeadlessPlatform.Init(session.Ui, session.Options.RuntimePlatform, session.Options.AppAssemblies);
                    session.Platform.Log = session.Options.Log;
                    session.Ui.Error = session.Options.Error ?? (e => session.Options.Log?.Invoke("Error on the UI thread: " + e));
                    session.Screen = new Screen(session.Platform);
                    session.Options.Register?.Invoke(session);
                    session.App = createApp();
                    session.Platform.Start(session.App);
                });
                session.WaitIdle();
                return session;
            }
            catch
            {
                session.Dispose();
                throw;
            }
        }

        /// <summary>The current screen as numbered text lines (see <see cref="Headless.Screen"/>).</summary>
        public string Render() => Ui.Invoke(Screen.Render);

        /// <summary>
        /// A user's command on the last rendered screen (tap N, type N TEXT, pick N ITEM, back, menu, or a
        /// dialog's answer); waits until the app is idle. Returns what went wrong, or null.
        /// </summary>
        public string Command(string line)
        {
            var problem = Ui.Invoke(() => Screen.Command(line));
            WaitIdle();
            return problem;
        }

        /// <summary>
        /// The console of the Host: prints the screen, then reads commands (one a line) until "quit" or the
        /// end of the input, printing the screen after each. "show" prints it again.
        /// </summary>
        public void Run(TextReader input, TextWriter output, bool echo)
        {
            output.Write(Render());
            output.WriteLine(Screen.Help);
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                if (echo)
                {
                    output.WriteLine("> " + line);
                }
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                if (line.Trim() != "show")
                {
                    try
                    {
                        var problem = Command(line);
                        if (problem != null)
                        {
                            output.WriteLine(problem);
                        }
                    }
                    catch (TimeoutException e)
                    {
                        output.WriteLine(e.Message);
                    }
                }
                output.Write(Render());
            }
        }

        /// <summary>The shown element with this x:Name, or null.</summary>
        public T Find<T>(string name) where T : Element
            => Ui.Invoke(() => Named(name) as T);

        /// <summary>The shown element whose screen line has exactly this text (a label, a button's caption, ...), or null.</summary>
        public Element FindText(string text)
            => Ui.Invoke(() =>
            {
                Screen.Render();
                return Screen.Items.FirstOrDefault(i => string.Equals(i.Text?.Trim(), text, StringComparison.OrdinalIgnoreCase))?.Element;
            });

        /// <summary>Taps the element with this x:Name, else the line with this text; waits until idle.</summary>
        public void Tap(string nameOrText) => Do(nameOrText, item => Screen.Tap(item));

        /// <summary>Types into the field with this x:Name (or placeholder text); waits until idle.</summary>
        public void Type(string nameOrText, string text) => Do(nameOrText, item => Screen.Type(item.Element, text));

        /// <summary>Picks an entry of the picker with this x:Name; waits until idle.</summary>
        public void Pick(string nameOrText, string choice) => Do(nameOrText, item => Screen.Pick(item.Element, choice));

        /// <summary>The Android back button; waits until idle.</summary>
        public void Back() => Do(null, _ => Screen.SendBack());

        /// <summary>Waits for a dialog to open and returns it.</summary>
        public Dialog WaitForDialog()
        {
            if (!WaitUntil(() => Platform.Dialog != null))
            {
                throw new TimeoutException("No dialog opened. Screen:\n" + Render());
            }
            return Platform.Dialog;
        }

        /// <summary>Answers the open dialog (a button's text or number, or a prompt's text); waits until idle.</summary>
        public void Answer(string reply)
        {
            var dialog = Dialog ?? throw new InvalidOperationException("No dialog is open");
            Ui.Invoke(() => dialog.Answer(reply));
            WaitIdle();
        }

        /// <summary>Waits until the app is idle (throws on timeout, and what the app threw if the options say so).</summary>
        public void WaitIdle()
        {
            if (!Ui.WaitIdle(Options.Timeout))
            {
                throw new TimeoutException($"The app was still busy after {Options.Timeout}");
            }
        }

        /// <summary>Waits until the app is idle and the condition (checked on the UI thread) holds; false on timeout.</summary>
        public bool WaitUntil(Func<bool> condition) => Ui.WaitUntil(condition, Options.Timeout);

        /// <summary>Runs code on the UI thread (to read or change the app's objects).</summary>
        public T OnUi<T>(Func<T> func) => Ui.Invoke(func);

        public void OnUi(Action action) => Ui.Invoke(action);

        /// <summary>The phone sends the app to the background.</summary>
        public void Sleep()
        {
            Ui.Invoke(() => App.SendSleep());
            WaitIdle();
        }

        /// <summary>The phone brings the app back.</summary>
        public void Resume()
        {
            Ui.Invoke(() => App.SendResume());
            WaitIdle();
        }

        public void Dispose()
        {
            if (Platform != null)
            {
                try
                {
                    // Close what waits for the user, so no handler of this app stays pending.
                    foreach (var dialog in Platform.OpenDialogs)
                    {
                        Ui.Invoke(() => dialog.Answer(dialog.Cancel ?? dialog.Buttons.LastOrDefault()));
                    }
                    Ui.RethrowErrors = false;
                    Ui.WaitIdle(TimeSpan.FromSeconds(5));
                }
                catch (Exception e)
                {
                    Options.Log?.Invoke("Closing the dialogs: " + e.Message);
                }
                Ui.Invoke(Platform.Dispose);
            }
            Ui.Dispose();
            foreach (var variable in savedVariables)
            {
                Environment.SetEnvironmentVariable(variable.Key, variable.Value);
            }
            if (ownsDataFolder)
            {
                try
                {
                    Directory.Delete(DataFolder, true);
                }
                catch (IOException)
                {
                    // A file still open by a timer of the app: the folder is left in the temporary folder.
                }
            }
        }

        private IEnumerable<Element> Shown()
            => Platform.ShownPages().SelectMany(page => Screen.Descendants(page)).Concat(Platform.ShownPages().SelectMany(page => page.ToolbarItems));

        /// <summary>The shown element with this x:Name (XAML sets it as StyleId, and in the page's name scope).</summary>
        private Element Named(string name)
        {
            var shown = Shown().ToList();
            return shown.FirstOrDefault(e => e.StyleId == name)
                ?? shown.Select(e => NameScope.GetNameScope(e)?.FindByName(name)).OfType<Element>().FirstOrDefault(shown.Contains);
        }

        private void SetVariable(string name, string value)
        {
            savedVariables[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }

        private void Do(string nameOrText, Func<Screen.Item, string> action)
        {
            var problem = Ui.Invoke(() =>
            {
                Screen.Item item = null;
                if (nameOrText != null)
                {
                    Screen.Render();
                    var named = Named(nameOrText);
                    item = Screen.Items.FirstOrDefault(i => named != null ? i.Element == named : string.Equals(i.Text?.Trim(), nameOrText, StringComparison.OrdinalIgnoreCase));
                    if (item == null && named != null)
                    {
                        item = new Screen.Item(0, named, "", "", null, -1, -1, null);
                    }
                    if (item == null)
                    {
                        return $"\"{nameOrText}\" is not on the screen";
                    }
                }
                return action(item);
            });
            if (problem != null)
            {
                throw new InvalidOperationException(problem + "\n" + Render());
            }
            WaitIdle();
        }
    }
}
