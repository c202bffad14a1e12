// Stand-in for the suite's TypeSystem message bus (Keysight.BenchVue.Common.TypeSystem):
// a plain in-process publish/subscribe bus keyed by message type.
using System;
using System.Collections.Generic;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public class TMessage
    {
    }

    public class MessageBus
    {
        private readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();

        public void Subscribe<T>(Action<T> handler) where T : TMessage
        {
            lock (_handlers)
            {
                List<Delegate> list;
                if (!_handlers.TryGetValue(typeof(T), out list))
                {
                    _handlers[typeof(T)] = list = new List<Delegate>();
                }
                list.Add(handler);
            }
        }

        public void Publish<T>(T message) where T : TMessage
        {
            List<Delegate> list;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(typeof(T), out list))
                {
                    return;
                }
                list = new List<Delegate>(list);
            }
            foreach (Action<T> handler in list)
            {
                handler(message);
            }
        }
    }
}
