using System;
using System.Collections.Generic;
using System.Linq;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Events
{
    /// <summary>
    /// Sends named events to their subscribers, kept as EventPriority entries and called highest
    /// priority first.
    /// </summary>
    public class GameEventManager : SingletonClass<GameEventManager>
    {
        private readonly Dictionary<string, List<EventPriority>> subscribers = new Dictionary<string, List<EventPriority>>();

        public void Subscribe(string eventName, EventHandler<GameEventArgs> handler)
        {
            if (!subscribers.TryGetValue(eventName, out List<EventPriority> list))
            {
                subscribers[eventName] = list = new List<EventPriority>();
            }
            list.Add(new EventPriority(handler, 0));
        }

        public void Unsubscribe(string eventName, EventHandler<GameEventArgs> handler)
        {
            if (subscribers.TryGetValue(eventName, out List<EventPriority> list))
            {
                list.Remove(list.FirstOrDefault(e => e.NotifyEvent == handler));
            }
        }

        /// <summary>
        /// Works on a copy of the list, so a handler may unsubscribe while it is being notified.
        /// </summary>
        public void Notify(string eventName, GameEventArgs args)
        {
            if (subscribers.TryGetValue(eventName, out List<EventPriority> list))
            {
                foreach (EventPriority entry in list.OrderByDescending(e => e.Priority).ToList())
                {
                    entry.NotifyEvent(this, args);
                }
            }
        }
    }
}
