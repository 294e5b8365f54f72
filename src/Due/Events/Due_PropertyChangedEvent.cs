/*
 * Handler signature for property-change notifications carrying Due_PropertyChangedEventArgs.
 */
namespace Due.Events
{
    public delegate void Due_PropertyChangedEvent(object sender, Due_PropertyChangedEventArgs e);
}
