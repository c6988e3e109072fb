// Stand-in for the platform's service hosting library: a hosted service with one timer.
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting
{
    public abstract class HostedServiceBase : IHostedService, IDisposable
    {
        private Timer timer;

        protected DateTime Now => DateTime.Now;

        public Task StartAsync(CancellationToken cancellationToken) => ExecuteAsync(cancellationToken);

        public Task StopAsync(CancellationToken cancellationToken)
        {
            this.timer?.Change(Timeout.Infinite, Timeout.Infinite);
            return Task.CompletedTask;
        }

        protected abstract Task ExecuteAsync(CancellationToken cancellationToken);

        protected abstract void OnTimerElapsed(object state);

        /// <summary>
        /// Ticks at once and then every period; a tick that throws is logged and the timer goes on.
        /// </summary>
        protected void StartTimer(TimeSpan period)
        {
            this.timer = new Timer(Tick, null, TimeSpan.Zero, period);
        }

        private void Tick(object state)
        {
            try
            {
                OnTimerElapsed(state);
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name} tick failed: {ex.Message}");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer?.Dispose();
            }
        }
    }
}
