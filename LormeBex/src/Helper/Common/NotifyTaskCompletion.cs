/*
 * Wraps a Task<TResult> so XAML can bind to its state. It derives from Command with a no-op
 * action, so it can be used where a Command is expected. The constructor starts a watcher that
 * awaits the task unless it has already finished. When the task ends, the watcher logs any
 * exception and raises PropertyChanged for the properties that changed. Every state property reads
 * the wrapped Task directly, so values are always current even when no event fires.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.ComponentModel;
using LormeBex.CustomControl;
using Xamarin.Forms;

namespace LormeBex.Helper.Common
{
    public class NotifyTaskCompletion<TResult> : Command, INotifyPropertyChanged
    {
        // This is a wrapper around a Task. When the task
        // completes, the wrapper raises the PropertyChanged
        // event to indicate that a property (e.g. TaskResult)
        // has changed.

        public NotifyTaskCompletion(Task<TResult> task)
            : base(() => { return; })
        {
            // Task is set before the watcher starts, so the getters below are valid from the
            // moment of construction.
            Task = task;
            if (!task.IsCompleted)
            {
                // Discarding the Task starts the watcher without awaiting it. An already completed
                // task gets no watcher, so it raises no PropertyChanged and bindings read the
                // final values at once.
                var _ = WatchTaskAsync(task);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Awaits the task inside try/catch so that a fault or cancellation is logged, not rethrown
        /// from this unawaited method. After that it tells listeners which state properties
        /// changed.
        /// </summary>
        private async Task WatchTaskAsync(Task task)
        {
            try
            {
                await task;
            }
            catch (TaskCanceledException ex)
            {
                LormeBex.Helper.Log.LogException(ex.StackTrace, ex);
            }
            catch (WebException ex)
            {
                // Every WebException status, listed or not, ends in the same logging call.
                switch (ex.Status)
                {
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.RequestCanceled:
                    case WebExceptionStatus.RequestProhibitedByCachePolicy:
                    case WebExceptionStatus.RequestProhibitedByProxy:
                    case WebExceptionStatus.TrustFailure:
                    default:
                        LormeBex.Helper.Log.LogException(ex.StackTrace, ex);
                        break;
                }
            }
            catch (Exception ex)
            {
                LormeBex.Helper.Log.LogException(ex.StackTrace, ex);
            }
            // Copying the event to a local means a handler removed between the null check and the
            // calls can't cause a null invocation. With no subscribers, nothing is raised.
            var propertyChanged = PropertyChanged;
            if (propertyChanged == null)
                return;

            // Status, IsCompleted and IsNotCompleted change for every outcome. Exactly one of the
            // three branches below then adds the properties for that outcome.
            propertyChanged(this, new PropertyChangedEventArgs("Status"));
            propertyChanged(this, new PropertyChangedEventArgs("IsCompleted"));
            propertyChanged(this, new PropertyChangedEventArgs("IsNotCompleted"));
            if (task.IsCanceled)
            {
                propertyChanged(this, new PropertyChangedEventArgs("IsCanceled"));
            }
            else if (task.IsFaulted)
            {
                propertyChanged(this, new PropertyChangedEventArgs("IsFaulted"));
                propertyChanged(this, new PropertyChangedEventArgs("Exception"));
            }
            else
            {
                propertyChanged(this, new PropertyChangedEventArgs("IsSuccessfullyCompleted"));
                propertyChanged(this, new PropertyChangedEventArgs("Result"));
            }
        }
        /// <summary>
        /// The new keyword hides the event declared on Command. RaiseCanExecuteChanged fires only
        /// this event, so handlers attached through the base Command type are not notified.
        /// </summary>
        public new event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty); //Notice the canExecute method could be change,by sending an event
            }
        }


        public Task<TResult> Task { get; private set; }
        /// <summary>
        /// Returns default(TResult) until the task has RanToCompletion, so binding to it never
        /// throws for a faulted or cancelled task. For example, a failed Task&lt;int&gt; reads as
        /// 0.
        /// </summary>
        public TResult Result
        {
            get
            {
                return (Task.Status == TaskStatus.RanToCompletion) ?
                    Task.Result : default(TResult);
            }
        }

        public new TaskStatus Status { get { return Task.Status; } }
        public new bool IsCompleted { get { return Task.IsCompleted; } }
        public new bool IsNotCompleted { get { return !Task.IsCompleted; } }
        public new bool IsSuccessfullyCompleted
        {
            get
            {
                return Task.Status ==
                    TaskStatus.RanToCompletion;
            }
        }

        public new bool IsCanceled { get { return Task.IsCanceled; } }
        public bool IsFaulted { get { return Task.IsFaulted; } }
        /// <summary>
        /// Task.Exception is null unless the task faulted.
        /// </summary>
        public AggregateException Exception { get { return Task.Exception; } }
        /// <summary>
        /// Returns the AggregateException's InnerException, or null when the task has no exception.
        /// </summary>
        public Exception InnerException
        {
            get
            {
                return (Exception == null) ?
                    null : Exception.InnerException;
            }
        }
    }
}
