// Stand-in for the host framework: the services manager (registered services, events and errors).
using System;
using System.Collections.Generic;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// The services registered by the host, the events and the errors they notify.
    /// </summary>
    public class ServicesManager
    {
        #region Fields

        /// <summary>
        /// Registered services by id.
        /// </summary>
        private readonly Dictionary<string, SynchronousService> services = new Dictionary<string, SynchronousService>();

        /// <summary>
        /// Last data notified for each event id.
        /// </summary>
        private readonly Dictionary<string, string> lastEvents = new Dictionary<string, string>();

        /// <summary>
        /// Guards the collections against services notifying from other threads.
        /// </summary>
        private readonly object sync = new object();

        #endregion

        #region Properties

        /// <summary>
        /// The messages notified with NotifyError, in order.
        /// </summary>
        public IList<string> Errors { get; } = new List<string>();

        #endregion

        #region Services

        /// <summary>
        /// Registers a service under its id (host side).
        /// </summary>
        public void RegisterService(SynchronousService service)
        {
            lock (this.sync)
            {
                this.services[service.Id] = service;
            }
        }

        /// <summary>
        /// The service registered under the id, or null.
        /// </summary>
        public SynchronousService GetService(string id)
        {
            lock (this.sync)
            {
                SynchronousService service;
                return this.services.TryGetValue(id, out service) ? service : null;
            }
        }

        /// <summary>
        /// True when a service is registered under the id.
        /// </summary>
        public bool SynchronousServiceRegistered(string id)
        {
            return this.GetService(id) != null;
        }

        /// <summary>
        /// Runs the registered service; null when no service has that id.
        /// </summary>
        public object[] ExecuteInternalService(string id, params object[] arguments)
        {
            SynchronousService service = this.GetService(id);
            return service == null ? null : service.Execute(arguments);
        }

        #endregion

        #region Events and errors

        /// <summary>
        /// Prints the event and keeps its data as the last one of that id.
        /// </summary>
        public void NotifyEvent(string eventId, string data)
        {
            lock (this.sync)
            {
                this.lastEvents[eventId] = data;
                Console.Out.WriteLine("event " + eventId + ": " + data);
            }
        }

        /// <summary>
        /// The last data notified for the event id, or null.
        /// </summary>
        public string LastEvent(string id)
        {
            lock (this.sync)
            {
                string data;
                return this.lastEvents.TryGetValue(id, out data) ? data : null;
            }
        }

        /// <summary>
        /// Prints the error and keeps its message in Errors.
        /// </summary>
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
