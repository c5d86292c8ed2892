namespace Cydalor.Core.Event
{
    /// <summary>
    /// Base of every event class; T is the event class itself, the type it is dispatched and
    /// subscribed under.
    /// </summary>
    public abstract class EventHelper<T> where T : EventHelper<T>
    {
    }
}
