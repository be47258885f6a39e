using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OnboardMemoryManager.Helpers
{
    /// <summary>
    /// Makes an asynchronous call at most once and hands every caller the same task.
    /// currentValue is the value the owner already holds when this is made: if it is known (not
    /// null, not the type's default such as a ProductID of 0, not an empty string such as a
    /// DeviceName of ""), Get returns it without ever calling the factory. Otherwise the first Get
    /// starts the factory and every later Get returns that same task, finished or not; a failed
    /// task is not retried.
    /// </summary>
    public class TaskSingleShot<T>
    {
        private readonly object _lock = new object();
        private Func<Task<T>> _factory;
        private Task<T> _task;

        public TaskSingleShot(Func<Task<T>> factory, T currentValue)
        {
            if (IsKnown(currentValue))
            {
                _task = Task.FromResult(currentValue);
            }
            else
            {
                _factory = factory;
            }
        }

        public Task<T> Get()
        {
            lock (_lock)
            {
                if (_task == null)
                {
                    _task = _factory();
                    _factory = null;
                }
                return _task;
            }
        }

        private static bool IsKnown(T value)
        {
            if (value == null || EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                return false;
            }
            return !(value is string s) || s.Length > 0;
        }
    }
}
