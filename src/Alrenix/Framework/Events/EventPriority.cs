using System;

namespace Alrenix.Framework.Events
{
    /// <summary>
    /// Pairs an event handler with an integer priority; both are fixed when it is created.
    /// </summary>
    public class EventPriority
    {
        private int priority;
        private event EventHandler<GameEventArgs> notifyEvent;

        #region Properties
        /// <summary>
        /// Gets the priority of this event.
        /// </summary>
        public int Priority
        {
            get { return priority; }
        }
        /// <summary>
        /// Gets the handler to notify.
        /// </summary>
        /// <value>The notify event.</value>
        public EventHandler<GameEventArgs> NotifyEvent
        {
            get { return notifyEvent; }
        }
        #endregion Properties
        #region Key Methods
        /// <summary>
        /// Creates a handler with a priority.
        /// </summary>
        /// <param name="notifyEvent">The handler to notify.</param>
        /// <param name="priority">The priority.</param>
        public EventPriority(EventHandler<GameEventArgs> notifyEvent, int priority)
        {
            this.notifyEvent = notifyEvent;
            this.priority = priority;
        }
        #endregion Key Methods
    }
}
