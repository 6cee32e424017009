/*
 * Routes events by their type string. Listeners live in a static dictionary keyed by that string,
 * and a dispatch calls each listener registered for the event's type, in the order they were
 * added. The string decides the route, not the event's class. Registrations stay in the static
 * dictionary, so listeners added by earlier code keep hearing later dispatches.
 */
using System;
using System.Collections.Generic;

namespace Events
{
    /// <summary>
    /// The game's event hub: a dispatched event reaches every listener registered for its type.
    /// </summary>
    public static class GameEvents
    {
        private static readonly Dictionary<string, List<Action<BaseEvent>>> listeners = new Dictionary<string, List<Action<BaseEvent>>>();

        public static void AddEventListener(string type, Action<BaseEvent> listener)
        {
            if (!listeners.TryGetValue(type, out var list))
            {
                list = new List<Action<BaseEvent>>();
                listeners.Add(type, list);
            }
            // The same listener added twice is kept twice, and so it is called twice per dispatch.
            list.Add(listener);
        }

        public static void DispatchEvent(BaseEvent eventParam)
        {
            // An event whose type has no registered listener is dropped without error.
            if (listeners.TryGetValue(eventParam.type, out var list))
            {
                foreach (var listener in list) listener(eventParam);
            }
        }
    }

    public class BaseEvent
    {
        public readonly string type;

        public BaseEvent(string type)
        {
            this.type = type;
        }
    }

    public class DaylightEvent : BaseEvent
    {
        public const string TYPE = "DaylightEvent";
        public DaylightEvent(string type) : base(type) { }
    }

    public class NightEvent : BaseEvent
    {
        public const string TYPE = "NightEvent";
        public NightEvent(string type) : base(type) { }
    }

    public class SailorReleaseHandContractionEvent : BaseEvent
    {
        public const string TYPE = "SailorReleaseHandContractionEvent";
        public SailorReleaseHandContractionEvent(string type) : base(type) { }
    }

    public class DiveEvent : BaseEvent
    {
        public const string TYPE = "DiveEvent";
        public DiveEvent(string type) : base(type) { }
    }

    public class ThrowFishesEvent : BaseEvent
    {
        public const string TYPE = "ThrowFishesEvent";
        public ThrowFishesEvent(string type) : base(type) { }
    }
}
