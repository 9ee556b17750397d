/*
 * Sums the command-line arguments as longs through ThreadedExecuter, with ConsoleView printing
 * wait-state changes and errors. Main chains Process, WhenFinished, Finally and Run, then blocks
 * on an event that the Finally callback sets.
 */
using System;
using System.Threading;

using Library;

namespace Example
{
    public class ConsoleView : IThreadedExecuterView
    {
        public void SetWait(bool isEnabled)
        {
            Console.WriteLine("view enabled: " + isEnabled);
        }

        public void HandleException(Exception ex)
        {
            Console.WriteLine("error: " + ex.Message);
        }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            // Starts unsignaled so that WaitOne blocks until the Finally callback calls Set.
            var finished = new ManualResetEvent(false);

            using (ThreadedExecuter<long> executer = new ThreadedExecuter<long>(new ConsoleView()))
            {
                executer.Process(
                    () =>
                    {
                        long sum = 0;
                        // With no arguments the sum is 0, and arguments "2 3" give 5. A
                        // non-numeric or out-of-range argument makes long.Parse throw.
                        foreach (string arg in args)
                            sum += long.Parse(arg);
                        return sum;
                    })
                    .WhenFinished((sum) => Console.WriteLine("sum: " + sum))
                    .Finally(() => finished.Set())
                    .Run();
            }

            // A console program has no synchronization context: the completion runs on a pool thread.
            finished.WaitOne();
        }
    }
}
