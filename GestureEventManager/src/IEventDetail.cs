/*
 * Contract for an event's settings: description, editing control, completeness flag and execution.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace GestureEventManager
{
	public interface IEventDetail : INotifyPropertyChanged
	{
        string Description { get; }
        UserControl PropertiesControl { get; }
        void Execute();
        bool IsDefinitionComplete { get; }
	}
}
