/*
 * Gives the process one shared MessageBus through a lazily created MainMessageBus singleton, and
 * declares three TMessage types that carry no data.
 */
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class MainMessageBus
    {
        protected MainMessageBus()
        {
            Bus = new MessageBus();
        }

        public MessageBus Bus;

        protected static volatile MainMessageBus instance;
        protected static object syncRoot = new object();

        public static MainMessageBus Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // the inner test stops two first callers from each building one, and volatile
                // makes the stored reference visible to other threads.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new MainMessageBus();
                    }
                }

                return instance;
            }
        }

    }

    public class ApplicationPopInMessage : TMessage
    {

    }

    public class ApplicationPopOutMessage : TMessage
    {

    }

    public class ApplicationKillMessage : TMessage
    {

    }
}
