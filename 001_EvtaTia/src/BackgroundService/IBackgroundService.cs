using System.Threading.Tasks;

namespace EvtaTia.BackgroundService
{
    /// <summary>
    /// A service that runs queued workloads one after another on a background worker.
    /// </summary>
    public interface IBackgroundService<T>
    {
        void Start();

        Task<bool> Stop();

        void Enqueue(WorkLoadRequest<T> request);
    }
}
