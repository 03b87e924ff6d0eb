/*
 * Contract for a named event kind that creates new event details.
 */
namespace GestureEventManager
{
	public interface IEventType
	{
		string Name { get; }
		string Description { get; }
		IEventDetail NewEventDetail();
	}
}
