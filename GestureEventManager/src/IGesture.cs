/*
 * Declares four swipe directions and the contract for a stored gesture. Each gesture has an
 * identity, recorded geometry with its DPI, and an event it can execute. IsNew, HasChanges and
 * AcceptChanges track whether it has unsaved edits.
 */
using Intel.TouchLib_Shim;
using System;
using System.ComponentModel;

namespace GestureEventManager
{
    public enum DirectionType
    {
        left,
        right,
        up,
        down
    }

    public interface IGesture : INotifyPropertyChanged
    {
        bool IsNew { get; }
        bool HasChanges { get; }

        string Id { get; }
        GestureEventTypes Type { get; }
        string Name { get; }
        DateTime CreationDate { get; }
        string Geometry { get; set; }
        double RecordedDPI { get; set; }

        IEvent ExecutableEvent { get; }
        
        void Execute();
        DirectionType Direction { get; }
        void AcceptChanges();
        void ChangeNotificationWireUp();
    }
}
