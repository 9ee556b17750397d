/*
 * Runs a producer delegate on a BackgroundWorker, then passes its result to a consumer and an
 * optional closing action through a fluent chain. Process must be called first because it creates
 * the worker that WhenFinished and Run attach to. Finally only stores its action, and Run
 * subscribes it. The optional view gets SetWait(false) during setup, SetWait(true) after the
 * consumer, and the exceptions caught inside the delegates.
 */
using System;
using System.ComponentModel;

namespace Library
{
    public class ThreadedExecuter<T> : IDisposable                
    {
        private BackgroundWorker worker = null;
        private IThreadedExecuterView View = null;
        /// <summary>
        /// Last result handed to the consumer; stays default(T) when the producer throws or returns
        /// null.
        /// </summary>
        private T actionValue = default(T);
        private Action FinallyDelegate = null;

        public ThreadedExecuter(){}

        public ThreadedExecuter(IThreadedExecuterView View)
        {
            this.View = View;
        }

        public ThreadedExecuter<T> Process(ThreadedExecuterDelegate<T> GetResultsAction)
        {
            View?.SetWait(false);

            worker = new BackgroundWorker();
            // Runs on a worker thread; a thrown exception is reported here and leaves e.Result
            // null.
            worker.DoWork += (sender, e) => {
                 try
                 {
                     e.Result = GetResultsAction();
                 }
                 catch (Exception ex)
                 {
                     View?.HandleException(ex);
                 }
            };

            return this;
        }

        public ThreadedExecuter<T> WhenFinished(Action<T> ProcessResultsAction)
        {
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // A null result skips the cast, so the consumer receives the earlier actionValue.
                if (e != null && e.Result != null)
                    actionValue = (T)e.Result;

                try
                {
                    ProcessResultsAction(actionValue);
                }
                catch (Exception ex)
                {
                    View?.HandleException(ex);
                }
                finally
                {
                    try
                    {
                        // Wait is restored even if the consumer threw; failures here go to the
                        // console, not the view.
                        View?.SetWait(true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error setting view wait: " + ex.ToString());
                    }
                }
            };

            return this;
        }

        public ThreadedExecuter<T> Finally(Action FinallyDelegate)
        {
            this.FinallyDelegate = FinallyDelegate;

            return this;
        }

        public ThreadedExecuter<T> Run()
        {
            if (FinallyDelegate != null)
            {
                // Attached at Run time, so it fires after completion handlers added earlier, such
                // as WhenFinished's.
                this.worker.RunWorkerCompleted += (sender, e) =>
                {
                    try
                    {
                        FinallyDelegate();
                    }
                    catch (Exception ex)
                    {
                        this.View?.HandleException(ex);
                    }
                };
            }

            this.worker.RunWorkerAsync();

            return this;
        }
        
        public void Dispose()
        {
            if (this.worker != null)
                this.worker.Dispose();
        }
    }
}
