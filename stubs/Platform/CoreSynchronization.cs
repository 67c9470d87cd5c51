// Stand-in for 003's DeviceSpecific/SynchronizationManager and its job services (Android's JobScheduler),
// which play 004's synchronisation messages: each message starts 004's own service on a background task,
// as the job service of that message does on a phone. A running job counts as work of the app, so the
// session's waits for an idle app wait for it too.
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services;
using Xamarin.Forms;

namespace Headless
{
    public sealed class CoreSynchronization : IDisposable
    {
        /// <summary>The periodic job management of SynchronizationManager.Init: every 16 minutes.</summary>
        private static readonly TimeSpan Period = TimeSpan.FromMilliseconds(960000);

        private readonly object gate = new object();
        private readonly UiThread ui;
        private CancellationTokenSource background = new CancellationTokenSource();
        private Task backgroundRun = Task.CompletedTask;
        private bool backgroundPending;
        private Timer periodic;

        public CoreSynchronization(UiThread ui)
        {
            this.ui = ui;
        }

        /// <summary>Subscribes to the messages (SynchronizationManager.Init) and starts the periodic job management.</summary>
        public void Init()
        {
            var center = MessagingCenter.Instance;
            center.Subscribe<AppSetupSynchronizationMessage>(this, "BlockingSynchronization",
                m => Run("AppSetupSynchronizationService", token => new AppSetupService(token).StartSync()));
            center.Subscribe<LoginSynchronizationMessage>(this, "LoginSynchronization",
                m => Run("LoginSynchronizationService", token => new LoginService(token, m.Password).StartSync()));
            center.Subscribe<StartJobServiceMessage>(this, "BackgroundSynchronization", m => StartBackground());
            center.Subscribe<SleepJobServiceMessage>(this, "BackgroundSynchronization", m => StopBackground());
            center.Subscribe<WakeJobSchedulingMessage>(this, "BackgroundSynchronization", m => JobManagement());
            periodic = new Timer(_ => JobManagement(), null, Period, Period);
        }

        private void JobManagement()
        {
            Run("JobManagementSynchronizationService", token => new JobManagementService(token).Execute());
        }

        /// <summary>The background job runs once at a time; a start while one is pending is skipped.</summary>
        private void StartBackground()
        {
            lock (gate)
            {
                if (backgroundPending)
                {
                    return;
                }
                backgroundPending = true;
                ui.OperationStarted();
                var token = background.Token;
                backgroundRun = backgroundRun.ContinueWith(_ =>
                {
                    lock (gate)
                    {
                        backgroundPending = false;
                    }
                    var run = Run("BackgroundSynchronizationService", t => new BackgroundService(t).Execute(), token);
                    ui.OperationCompleted();
                    return run;
                }, TaskScheduler.Default).Unwrap();
            }
        }

        private void StopBackground()
        {
            lock (gate)
            {
                background.Cancel();
                background = new CancellationTokenSource();
            }
        }

        private Task Run(string job, Func<CancellationToken, Task> work, CancellationToken token = default)
        {
            ui.OperationStarted();
            return Task.Run(async () =>
            {
                try
                {
                    Log.Verbose("Starting job for {Job}", job);
                    await work(token);
                }
                catch (Exception e)
                {
                    Log.Error(e, "{Job} failed", job);
                }
                finally
                {
                    ui.OperationCompleted();
                }
            });
        }

        public void Dispose()
        {
            periodic?.Dispose();
            StopBackground();
            var center = MessagingCenter.Instance;
            center.Unsubscribe<AppSetupSynchronizationMessage>(this, "BlockingSynchronization");
            center.Unsubscribe<LoginSynchronizationMessage>(this, "LoginSynchronization");
            center.Unsubscribe<StartJobServiceMessage>(this, "BackgroundSynchronization");
            center.Unsubscribe<SleepJobServiceMessage>(this, "BackgroundSynchronization");
            center.Unsubscribe<WakeJobSchedulingMessage>(this, "BackgroundSynchronization");
        }
    }
}
