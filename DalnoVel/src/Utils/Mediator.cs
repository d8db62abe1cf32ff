using System;
using System.Collections.Generic;

namespace DalnoVel.Utils
{
    public enum ViewModelMessages
    {
        GoBack,
        PropertyGridChanged,
        LinearFactorPropertyChanged,
        SquarenessPropertyChanged,
        GraphDataChanged,
        SendData
    }

    /// <summary>
    /// One property-grid change: the property's name and its old and new values.
    /// </summary>
    public class Parameter
    {
        public object Name { get; set; }
        public object NewValue { get; set; }
        public object OldValue { get; set; }
    }

    /// <summary>
    /// A message bus: every callback registered for a message is called, at once and in the
    /// order of registration, when the message is sent. Callbacks are held weakly, so a
    /// colleague keeps its callback in a field for as long as it wants the messages.
    /// </summary>
    public class Mediator
    {
        private readonly Dictionary<ViewModelMessages, List<WeakReference<Action<object>>>> _colleagues = new Dictionary<ViewModelMessages, List<WeakReference<Action<object>>>>();

        public static Mediator Instance { get; } = new Mediator();

        public void Register(Action<object> callback, ViewModelMessages message)
        {
            lock (_colleagues)
            {
                if (!_colleagues.TryGetValue(message, out var callbacks))
                {
                    _colleagues[message] = callbacks = new List<WeakReference<Action<object>>>();
                }
                callbacks.Add(new WeakReference<Action<object>>(callback));
            }
        }

        public void NotifyColleagues(ViewModelMessages message, object args)
        {
            var alive = new List<Action<object>>();
            lock (_colleagues)
            {
                if (!_colleagues.TryGetValue(message, out var callbacks))
                    return;
                // Collected colleagues are dropped; the others are called outside the lock, so a
                // callback may register while the message is delivered.
                callbacks.RemoveAll(reference => !reference.TryGetTarget(out _));
                foreach (var reference in callbacks)
                {
                    if (reference.TryGetTarget(out var callback))
                        alive.Add(callback);
                }
            }
            foreach (var callback in alive)
            {
                callback(args);
            }
        }
    }
}
