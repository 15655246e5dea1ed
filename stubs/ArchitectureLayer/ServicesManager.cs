// Stand-in for the host framework: the services manager (registered services, events and errors).
using System;
using System.Collections.Generic;

namespace ArchitectureLayer.Services
{
    public class ServicesManager
    {
        #region Fields

        private readonly Dictionary<string, SynchronousService> services = new Dictionary<string, SynchronousService>();

        private readonly Dictionary<string, string> lastEvents = new Dictionary<string, string>();

        private readonly object sync = new object();

        #endregion

        #region Properties

        public IList<string> Errors { get; } = new List<string>();

        #endregion

        #region Services

        public void RegisterService(SynchronousService service)
        {
            lock (this.sync)
            {
                this.services[service.Id] = service;
            }
        }

        public SynchronousService GetService(string id)
        {
            lock (this.sync)
            {
                SynchronousService service;
                return this.services.TryGetValue(id, out service) ? service : null;
            }
        }

        public bool SynchronousServiceRegistered(string id)
        {
            return this.GetService(id) != null;
        }

        public object[] ExecuteInternalService(string id, params object[] arguments)
        {
            SynchronousService service = this.GetService(id);
            return service == null ? null : service.Execute(arguments);
        }

        #endregion

        #region Events and errors

        public void NotifyEvent(string eventId, string data)
        {
            lock (this.sync)
            {
                this.lastEvents[eventId] = data;
                Console.Out.WriteLine("event " + eventId + ": " + data);
            }
        }

        public string LastEvent(string id)
        {
            lock (this.sync)
            {
                string data;
                return this.lastEvents.TryGetValue(id, out data) ? data : null;
            }
        }

        public void NotifyError(ErrorLevel level, string message)
        {
            lock (this.sync)
            {
                this.Errors.Add(message);
                Console.Out.WriteLine("error " + level + ": " + message);
            }
        }

        #endregion
    }
}
