// Stand-in for the host framework: a cyclic monitoring service run on a background thread.
using System;
using System.Threading;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;

namespace Operate.MonitoringServices
{
    /// <summary>
    /// A cyclic service: BeforeRun, then DoOneStep every wait time until Stop, then AfterRun.
    /// </summary>
    public abstract class OperateMonitoringService
    {
        #region Fields

        /// <summary>
        /// The device that owns the service.
        /// </summary>
        private readonly IDeviceBrick owner;

        /// <summary>
        /// Set by Stop to end the loop.
        /// </summary>
        private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);

        /// <summary>
        /// The wait between two steps, in milliseconds.
        /// </summary>
        private int waitTime = 1000;

        /// <summary>
        /// The thread running the loop.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// The arguments given to Start.
        /// </summary>
        private object[] arguments;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the service of the device.
        /// </summary>
        protected OperateMonitoringService(IDeviceBrick owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True while the loop runs.
        /// </summary>
        public bool IsRunning
        {
            get { return this.thread != null; }
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Sets the wait between two steps.
        /// </summary>
        protected void ChangeWaitTime(int milliseconds)
        {
            this.waitTime = milliseconds;
        }

        /// <summary>
        /// Runs before the loop; false does not start it.
        /// </summary>
        public virtual bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        /// <summary>
        /// Runs after the loop ended.
        /// </summary>
        public virtual object[] AfterRun(bool interrupted, params object[] arguments)
        {
            return null;
        }

        /// <summary>
        /// One cycle of the service.
        /// </summary>
        protected abstract void DoOneStep();

        #endregion

        #region Start and stop

        /// <summary>
        /// Runs BeforeRun, then starts the loop on a background thread.
        /// </summary>
        public void Start(params object[] arguments)
        {
            if (this.IsRunning || !this.BeforeRun(arguments))
            {
                return;
            }
            this.arguments = arguments;
            this.stopRequested.Reset();
            this.thread = new Thread(this.Run) { IsBackground = true, Name = this.GetType().Name };
            this.thread.Start();
        }

        /// <summary>
        /// Ends the loop, waits for it, then runs AfterRun(true).
        /// </summary>
        public void Stop()
        {
            if (!this.IsRunning)
            {
                return;
            }
            this.stopRequested.Set();
            this.thread.Join();
            this.thread = null;
            this.AfterRun(true, this.arguments);
        }

        /// <summary>
        /// The loop: DoOneStep every wait time; a failing step is notified as an error.
        /// </summary>
        private void Run()
        {
            do
            {
                try
                {
                    this.DoOneStep();
                }
                catch (Exception e)
                {
                    this.owner.Kernel.ServicesManager.NotifyError(ErrorLevel.Error, e.Message);
                }
            }
            while (!this.stopRequested.WaitOne(this.waitTime));
        }

        #endregion
    }
}
