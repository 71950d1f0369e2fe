using System;
using System.Threading.Tasks;

namespace EvtaTia.BackgroundService
{
    /// <summary>
    /// One queued unit of work; a custom workload, when set, runs instead of the service's default one.
    /// </summary>
    public class WorkLoadRequest<T>
    {
        public WorkLoadRequest(T payload, string name)
        {
            Payload = payload;
            Name = name;
        }

        public T Payload { get; }

        public string Name { get; }

        internal Func<Task> CustomWorkload { get; private set; }

        public void SetCustomWorkload(Func<Task> workload)
        {
            CustomWorkload = workload;
        }
    }

    public class WorkloadStartedEventArgs : EventArgs
    {
        public WorkloadStartedEventArgs(string payloadName)
        {
            PayloadName = payloadName;
        }

        public string PayloadName { get; }
    }
}
