namespace Launcher.SignalR
{
    /// <summary>
    /// One pushed event: its name and its JSON payload, which JsonParser turns into entities.
    /// </summary>
    public class EventDispatcherEntity
    {
        public string EventName { get; set; }
        public string EventData { get; set; }
    }
}
