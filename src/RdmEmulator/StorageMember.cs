/*
 * Wraps one stored value with a factory default, a lock and an optional callback that is invoked
 * when a change should be announced. The first Set only initialises the value, and later Sets
 * announce real changes. Subclasses add a read-only form, counter and toggle helpers, and a form
 * that delegates reading and writing to supplied functions.
 */
using QuataNex.Common.Protocols.E120;
using System;
using System.Security.Policy;

namespace QuataNex.RdmEmulator
{
    public class StorageMember<T>
    {
        bool initialised = false;
        public bool IsFactory { get; protected set; } = true;
        private T data;
        private T factory;

        protected Action queueMessageFunction;
        protected bool locked = false;

        public StorageMember(Action queueMessage = null)
        {
            this.queueMessageFunction = queueMessage;
        }

        public StorageMember(T value, Action queueMessage = null)
        {
            // This first Set only initialises, so the callback, which is stored afterwards, is not
            // missed.
            this.Set(value, true);
            this.queueMessageFunction = queueMessage;
        }

        public virtual T Get()
        {
            return this.data;
        }

        public virtual bool Set(T value, bool queueMessage = true)
        {
            if (!this.initialised)
            {
                // The first value becomes both the current value and the factory default. The lock
                // is ignored, no callback runs and IsFactory stays true.
                this.factory = value;
                this.data = value;
                this.initialised = true;
                return true;
            }

            if (this.locked)
                return false;

            // A null current value counts as a change, so it is replaced and announced.
            if (this.data == null || !this.data.Equals(value))
            {
                this.IsFactory = false;
                this.data = value;
                if (queueMessage && this.queueMessageFunction != null)
                {
                    this.queueMessageFunction();
                }

                return true;
            }
            return false;
        }

        public void SetFactory(T value)
        {
            // Changes only the default. The current value stays until RestoreFactory runs.
            this.factory = value;
        }

        public void RestoreFactory(bool queueMessage = true)
        {
            // Goes through the virtual Set, so it is refused while the member is locked and
            // announces only when the value actually differs.
            this.Set(factory, queueMessage);
        }

        public virtual void Lock()
        {
            locked = true;
        }
        
        public virtual void Unlock()
        {
            locked = false;
        }

        public virtual bool IsLocked { get { return locked;  } }
    }



    public class ReadOnlyStorageMember<T> : StorageMember<T>
    {
        public override bool Set(T value, bool queueMessage = true)
        {
            return false;
        }

        public ReadOnlyStorageMember(T value) 
            : base(null)
        {
            // Calls the base Set directly, which initialises the value. The override then refuses
            // every later Set, including RestoreFactory.
            base.Set(value, true);
        }

    }

    public class CounterStorageMember : StorageMember<uint?>
    {
        public CounterStorageMember(uint value, Action queueMessage = null)
            : base(value, queueMessage)
        {
        }

        public CounterStorageMember(Action queueMessage = null)
            : base(queueMessage)
        {
        }

        public uint? Increment()
        {
            // Lifted arithmetic leaves a null value null. The stored value is returned afterwards,
            // so a locked counter reports its unchanged value.
            this.Set(this.Get() + 1, true);
            return this.Get();
        }

        public uint? Decrement()
        {
            this.Set(this.Get() - 1, true);
            return this.Get();
        }
    }

    public class BoolStorageMember : StorageMember<bool>
    {
        public BoolStorageMember(Action queueMessage = null)
            : base(queueMessage)
        {
        }

        public BoolStorageMember(bool value, Action queueMessage = null)
            : base(value, queueMessage)
        {
        }


        public bool Toggle()
        {
            // Returns the stored value after the Set, which is unchanged when the member is
            // locked.
            this.Set(!this.Get(), true);
            return this.Get();
        }


    }



    public class DynamicStorageMember<T> : StorageMember<T>
    {
        
        protected Func<T> getMethod;
        protected Func<T, bool> setMethod;

        /// <summary>
        /// Skips the lock, the initialisation and the factory handling. The result of setMethod
        /// alone decides whether the change is announced.
        /// </summary>
        public override bool Set(T value, bool queueMessage = true)
        {
            if(this.setMethod == null)
            {
                // Without a set function the member acts as read-only.
                return false;
            }

            var setValue = this.setMethod(value);
            if(setValue && queueMessage && this.queueMessageFunction != null)
            {
                this.queueMessageFunction();
            }
            return setValue;
        }

        public override T Get()
        {
            // Calls the get function on every read, with no caching.
            return this.getMethod();
        }

        public DynamicStorageMember(Func<T> get, Func<T, bool> set, Action queueMessage = null) 
            : base(queueMessage)
        {
            this.getMethod = get;
            this.setMethod = set;
        }
    }
}
