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

        private readonly IDeviceBrick owner;

        private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);

        private int waitTime = 1000;

        private Thread thread;

        private object[] arguments;

        #endregion

        #region Constructor

        protected OperateMonitoringService(IDeviceBrick owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Properties

        public bool IsRunning
        {
            get { return this.thread != null; }
        }

        #endregion

        #region Overridables

        protected void ChangeWaitTime(int milliseconds)
        {
            this.waitTime = milliseconds;
        }

        public virtual bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        public virtual object[] AfterRun(bool interrupted, params object[] arguments)
        {
            return null;
        }

        protected abstract void DoOneStep();

        #endregion

        #region Start and stop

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
