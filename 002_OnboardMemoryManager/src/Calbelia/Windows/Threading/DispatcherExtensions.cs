/*
 * Wraps WPF Dispatcher calls so a delegate with up to four typed arguments can be run on the
 * dispatcher's own thread. The InvokeEx family is synchronous: it runs the delegate inline when
 * the calling thread already owns the dispatcher, and otherwise blocks in Dispatcher.Invoke. Its
 * overloads without a priority forward with Send. The BeginInvokeEx family always queues the
 * delegate, defaulting to Normal priority, and returns without waiting. Every overload treats a
 * null delegate as a no-op, and DoEvents pumps the current thread's queue until
 * background-priority work is reached.
 */
namespace Calbelia.Windows.Threading {
    using System;
    using System.Security.Permissions;

    using System.Windows.Threading;

    public static class DispatcherExtensions
    {
        /// <summary>    
        /// Invokes the specified action synchronously on the HOST thread of the Dispatcher.
        /// If the Dispatcher is already running on the current thread, then it executes the action directly.
        /// </summary>
        public static void InvokeEx(this Dispatcher dispatcher, Action action)
        {
            // Send is the highest dispatcher priority, so a cross-thread call runs ahead of other
            // queued work; the same-thread path ignores priority entirely.
            InvokeEx(dispatcher, DispatcherPriority.Send, action);
        }

        public static void InvokeEx<T>(this Dispatcher dispatcher, Action<T> action, T arg)
        {
            InvokeEx(dispatcher, DispatcherPriority.Send, action, arg);
        }

        public static void InvokeEx<T1, T2>(this Dispatcher dispatcher, Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            InvokeEx(dispatcher, DispatcherPriority.Send, action, arg1, arg2);
        }

        public static void InvokeEx<T1, T2, T3>(this Dispatcher dispatcher, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            InvokeEx(dispatcher, DispatcherPriority.Send, action, arg1, arg2, arg3);
        }

        public static void InvokeEx<T1, T2, T3, T4>(this Dispatcher dispatcher, Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            InvokeEx(dispatcher, DispatcherPriority.Send, action, arg1, arg2, arg3, arg4);
        }

        /*--- WITH PRIORITY ---*/

        public static void InvokeEx(this Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            // A null action is a silent no-op, but a null dispatcher still throws on the next
            // line, because CheckAccess is called on it.
            if (action == null) return;

            // CheckAccess is true only on the dispatcher's own thread; the action then runs
            // immediately and re-entrantly, before any queued work and whatever the priority.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Blocks the caller until the dispatcher thread has run the action.
                dispatcher.Invoke(priority, action);
            }
        }

        public static void InvokeEx<T>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T> action, T arg)
        {
            if (action == null) return;

            if (dispatcher.CheckAccess())
            {
                action(arg);
            }
            else
            {
                // The typed action goes through the Delegate and object overload, so value-type
                // arguments are boxed and the delegate is invoked late-bound.
                dispatcher.Invoke(priority, action, arg);
            }
        }

        public static void InvokeEx<T1, T2>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action == null) return;

            if (dispatcher.CheckAccess())
            {
                action(arg1, arg2);
            }
            else
            {
                dispatcher.Invoke(priority, action, arg1, arg2);
            }
        }

        public static void InvokeEx<T1, T2, T3>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action == null) return;

            if (dispatcher.CheckAccess())
            {
                action(arg1, arg2, arg3);
            }
            else
            {
                dispatcher.Invoke(priority, action, arg1, arg2, arg3);
            }
        }

        public static void InvokeEx<T1, T2, T3, T4>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (action == null) return;

            if (dispatcher.CheckAccess())
            {
                action(arg1, arg2, arg3, arg4);
            }
            else
            {
                dispatcher.Invoke(priority, action, arg1, arg2, arg3, arg4);
            }
        }

        /// <summary>
        /// Invokes the specified action asynchronously (and doesn't wait) on the HOST thread of the Dispatcher
        /// </summary>
        public static void BeginInvokeEx(this Dispatcher dispatcher, Action action)
        {
            // Normal ranks above data binding, rendering and input, so queued actions run before
            // the next repaint.
            BeginInvokeEx(dispatcher, DispatcherPriority.Normal, action);
        }

        public static void BeginInvokeEx<T>(this Dispatcher dispatcher, Action<T> action, T arg)
        {
            BeginInvokeEx(dispatcher, DispatcherPriority.Normal, action, arg);
        }

        public static void BeginInvokeEx<T1, T2>(this Dispatcher dispatcher, Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            BeginInvokeEx(dispatcher, DispatcherPriority.Normal, action, arg1, arg2);
        }

        public static void BeginInvokeEx<T1, T2, T3>(this Dispatcher dispatcher, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            BeginInvokeEx(dispatcher, DispatcherPriority.Normal, action, arg1, arg2, arg3);
        }

        public static void BeginInvokeEx<T1, T2, T3, T4>(this Dispatcher dispatcher, Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            BeginInvokeEx(dispatcher, DispatcherPriority.Normal, action, arg1, arg2, arg3, arg4);
        }

        /*--- WITH PRIORITY ---*/

        public static void BeginInvokeEx(this Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            if (action == null) return;

            // There is no CheckAccess shortcut here: the action is queued even from the dispatcher
            // thread and runs after the current handler returns. The returned DispatcherOperation
            // is discarded, so callers cannot wait on or abort it.
            dispatcher.BeginInvoke(priority, action);
        }

        public static void BeginInvokeEx<T>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T> action, T arg)
        {
            if (action == null) return;

            dispatcher.BeginInvoke(priority, action, arg);
        }

        public static void BeginInvokeEx<T1, T2>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action == null) return;

            dispatcher.BeginInvoke(priority, action, arg1, arg2);
        }

        public static void BeginInvokeEx<T1, T2, T3>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action == null) return;

            dispatcher.BeginInvoke(priority, action, arg1, arg2, arg3);
        }

        public static void BeginInvokeEx<T1, T2, T3, T4>(this Dispatcher dispatcher, DispatcherPriority priority, Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (action == null) return;

            dispatcher.BeginInvoke(priority, action, arg1, arg2, arg3, arg4);
        }

        /*--- DO EVENTS ---*/
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            // A nested frame lets PushFrame run a message loop inside this call.
            DispatcherFrame frame = new DispatcherFrame();
            // The exit callback is queued at Background priority, which is below normal, render
            // and input work. All pending work of higher priority is therefore processed before
            // the frame ends.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrame), frame);
            // Blocks here and processes messages on the current thread until ExitFrame sets
            // Continue to false.
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            // DispatcherOperationCallback must return an object; the result is not used.
            return null;
        }
    }
}
