// Stand-in for the phone's main (UI) thread and its message loop: one thread runs every posted callback,
// every await continuation of the app, Device.BeginInvokeOnMainThread and the timers, in the order posted.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Headless
{
    /// <summary>
    /// The main thread of the headless platform. It counts the app's running async void methods (event
    /// handlers, and the loads the app starts off this thread), so <see cref="WaitIdle"/> knows when a tap
    /// has been handled completely. A method that
    /// polls with Task.Delay (the app's waits for a page to close) waits for the user between its passes,
    /// once each such method has made a pass since the last other callback (so it has seen what changed). So
    /// does an async void method that awaits a TaskCompletionSource, which a page completes (the planning's start
    /// and stop wizards wait so for their NFC and questions pages), other than a dialog's answer.
    /// </summary>
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly List<Exception> errors = new List<Exception>();
        private readonly Thread thread;
        private static readonly object Reading = new object();
        private readonly Dictionary<object, long> polling = new Dictionary<object, long>();
        private static readonly FieldInfo ActiveTasks = typeof(Task).GetField("s_currentActiveTasks", BindingFlags.Static | BindingFlags.NonPublic);
        private int asyncVoidInFlight;
        private int running;
        private int polls;
        private long work;
        private readonly int firstTask = new Task(() => { }).Id;

        static UiThread()
        {
            // What a debugger does: the runtime keeps the running async methods in a list, where the waits for pages are found.
            typeof(Task).GetField("s_asyncDebuggingEnabled", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, true);
        }

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        /// <summary>How many async void methods may wait for the user (open dialogs) with the UI still idle.</summary>
        public Func<int> WaitingForUser { get; set; } = () => 0;

        /// <summary>The tasks the open dialogs complete with the user's answer (counted by <see cref="WaitingForUser"/>).</summary>
        public Func<IEnumerable<Task>> DialogAnswers { get; set; } = Enumerable.Empty<Task>;

        /// <summary>Called on the UI thread with each exception a callback threw.</summary>
        public Action<Exception> Error { get; set; }

        /// <summary>When true (the default) <see cref="WaitIdle"/> rethrows the exceptions the app threw.</summary>
        public bool RethrowErrors { get; set; } = true;

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public bool IsIdle => queue.Count == 0 && Volatile.Read(ref running) == 0 && Volatile.Read(ref polls) >= 0
            && Volatile.Read(ref asyncVoidInFlight) <= WaitingForUser() + Volatile.Read(ref polls) + AwaitingPages() && !LoadingElsewhere();

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted)
            {
                try
                {
                    queue.Add((d, state));
                }
                catch (InvalidOperationException)
                {
                    // The session ended meanwhile: like a closed app, it runs nothing more.
                }
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread)
            {
                d(state);
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted()
        {
            if (!OfForms())
            {
                Interlocked.Increment(ref asyncVoidInFlight);
            }
        }

        public override void OperationCompleted()
        {
            if (!OfForms())
            {
                Interlocked.Decrement(ref asyncVoidInFlight);
            }
        }

        /// <summary>
        /// True for Forms' own async void handlers (a presenter's or a binding's wait for its templated
        /// parent), which wait for good when their element leaves the page: they are not the app's work.
        /// </summary>
        private static bool OfForms()
        {
            foreach (var frame in new StackTrace(2, false).GetFrames())
            {
                var type = frame.GetMethod()?.DeclaringType;
                if (type?.Namespace != null && !type.Namespace.StartsWith("System", StringComparison.Ordinal))
                {
                    return type.Namespace == "Xamarin.Forms";
                }
            }
            return false;
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it.</summary>
        public void Invoke(Action action) => Send(_ => action(), null);

        /// <summary>Runs <paramref name="func"/> on the UI thread and returns its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        /// <summary>
        /// Waits until nothing is queued and no async void method runs, except those waiting for the user.
        /// Returns false on timeout. Throws what the app threw meanwhile if <see cref="RethrowErrors"/>.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout) => WaitUntil(() => true, timeout);

        /// <summary>Waits until the UI is idle and <paramref name="condition"/> (checked on the UI thread) holds.</summary>
        public bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var idleSince = TimeSpan.MinValue;
            while (clock.Elapsed < timeout)
            {
                if (IsIdle)
                {
                    // Idle twice 20 ms apart, so a continuation that is just being handed over counts as work.
                    if (idleSince == TimeSpan.MinValue)
                    {
                        idleSince = clock.Elapsed;
                    }
                    else if (clock.Elapsed - idleSince >= TimeSpan.FromMilliseconds(20) && Read(condition))
                    {
                        ThrowErrors();
                        return true;
                    }
                }
                else
                {
                    idleSince = TimeSpan.MinValue;
                }
                Thread.Sleep(5);
            }
            ThrowErrors();
            return false;
        }

        public void Dispose() => queue.CompleteAdding();

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                // An await's continuation is posted as the async method's MoveNext, whose target is the method's box.
                var method = (state as Action)?.Target;
                // Listed async methods (see the static constructor) hand their continuations over in a wrapper.
                method = method?.GetType().GetField("_continuation", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(method) is Action inner ? inner.Target : method;
                try
                {
                    if (method != null)
                    {
                        polling.Remove(method);
                    }
                    callback(state);
                    if (method != null && WaitsOnDelay(method))
                    {
                        polling[method] = work;
                    }
                    else if (state != Reading)
                    {
                        work++;
                    }
                }
                catch (Exception e)
                {
                    lock (errors)
                    {
                        errors.Add(e);
                    }
                    Error?.Invoke(e);
                }
                finally
                {
                    // Negative while a parked poll has not made a pass since the last other callback.
                    Volatile.Write(ref polls, polling.Values.All(w => w == work) ? polling.Count : -1);
                    Interlocked.Decrement(ref running);
                }
            }
        }

        /// <summary>
        /// True when the async method of this box is parked on a pending Task.Delay (one of its awaiters holds it).
        /// </summary>
        private static bool WaitsOnDelay(object box)
        {
            var machine = box.GetType().GetField("StateMachine", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(box);
            var awaitedTask = typeof(TaskAwaiter).GetField("m_task", BindingFlags.Instance | BindingFlags.NonPublic);
            return machine != null && box is Task own && !own.IsCompleted && machine.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(TaskAwaiter))
                .Select(f => awaitedTask.GetValue(f.GetValue(machine)) as Task)
                .Any(t => t != null && !t.IsCompleted && t.GetType().Name.StartsWith("DelayPromise", StringComparison.Ordinal));
        }

        /// <summary>
        /// How many async void methods of the app (not of Forms, see <see cref="OfForms"/>) running on this thread
        /// await a TaskCompletionSource other than a dialog's answer.
        /// </summary>
        private int AwaitingPages()
        {
            var answers = DialogAnswers().ToList();
            return RunningAsyncMethods().Where(t => t.GetType().GetField("StateMachine", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(t) is object machine
                    && machine.GetType().Namespace != "Xamarin.Forms" && Builder(machine) == this)
                .Select(AwaitedSource).Count(t => t != null && !answers.Contains(t));
        }

        /// <summary>
        /// True while an async void method of the app that started off this thread, since this thread began, runs,
        /// other than one parked on Task.Delay or on a page: a load that the app starts in a new Task (002's lists
        /// of receipts and balances), whose rows reach the page through the main thread when it ends.
        /// </summary>
        private bool LoadingElsewhere()
        {
            return RunningAsyncMethods().Any(t => t.Id > firstTask && !t.IsCompleted && t.GetType().GetField("StateMachine", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(t) is object machine
                && !new[] { "Xamarin.", "Xunit", "System", "Microsoft", "Headless" }.Any((machine.GetType().Namespace ?? "").StartsWith)
                && machine.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == typeof(AsyncVoidMethodBuilder))
                && Builder(machine) == null && !WaitsOnDelay(t) && AwaitedSource(t) == null);
        }

        /// <summary>The async methods the runtime lists as running (see the static constructor).</summary>
        private static Task[] RunningAsyncMethods()
        {
            if (!(ActiveTasks?.GetValue(null) is Dictionary<int, Task> active))
            {
                return Array.Empty<Task>();
            }
            lock (active)
            {
                return active.Values.ToArray();
            }
        }

        /// <summary>The context an async void method's builder started on (this thread for the app's own), or null.</summary>
        private static object Builder(object machine)
        {
            var builder = machine.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(f => f.FieldType == typeof(AsyncVoidMethodBuilder))?.GetValue(machine);
            return builder?.GetType().GetField("_synchronizationContext", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(builder);
        }

        /// <summary>
        /// The pending task of a TaskCompletionSource that the async method of this box awaits, through the
        /// async methods it awaits in turn (awaits without ConfigureAwait, as the app's own); else null.
        /// </summary>
        private static Task AwaitedSource(object box)
        {
            var machine = box.GetType().GetField("StateMachine", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(box);
            if (machine == null || !(box is Task own) || own.IsCompleted)
            {
                return null;
            }
            foreach (var field in machine.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(TaskAwaiter) || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(TaskAwaiter<>)))
            {
                var awaiter = field.GetValue(machine);
                var task = awaiter.GetType().GetField("m_task", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(awaiter) as Task;
                var type = task?.GetType();
                if (task == null || task.IsCompleted)
                {
                    continue;
                }
                if (type.GetField("StateMachine", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                {
                    return AwaitedSource(task);
                }
                // A TaskCompletionSource's task is a plain Task or Task<T> that runs no delegate of its own.
                var plain = type == typeof(Task) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>);
                if (plain && typeof(Task).GetField("m_action", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task) == null)
                {
                    return task;
                }
            }
            return null;
        }

        /// <summary>Checks a condition on the UI thread without counting it as the app's work.</summary>
        private bool Read(Func<bool> condition)
        {
            var result = false;
            Send(_ => result = condition(), Reading);
            return result;
        }

        private void ThrowErrors()
        {
            Exception[] thrown;
            lock (errors)
            {
                thrown = errors.ToArray();
                errors.Clear();
            }
            if (RethrowErrors && thrown.Length > 0)
            {
                throw new AggregateException("The app threw on the UI thread", thrown);
            }
        }
    }
}
