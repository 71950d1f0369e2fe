namespace Launcher.SignalR
{
    /// <summary>
    /// One pushed event: its JSON payload, which JsonParser turns into entities.
    /// </summary>
    public class EventDispatcherEntity
    {
        public string EventData { get; set; }
    }
}
