/*
 * Limits how many connections run at once with a shared counter guarded by a lock on the
 * ConnectionLimiter type. A caller takes a slot with StartConnection, which polls every 50 ms
 * until the count is below the allowed number or the token is cancelled, and must give the slot
 * back with exactly one StopConnection. ConnectionLimiterDispatcher raises events with the same
 * argument shapes as those two methods and hands back an opaque token that times the connection
 * between its start and stop calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Diagnostics;

namespace ToolBox
{
    public static class ConnectionLimiter
    {
        private static int currentRunningConnections = 0;
        /// <summary>
        /// Four slots by default; setting ConcurrentConnections below the running count removes no
        /// slot, it only makes new callers wait until enough connections are stopped.
        /// </summary>
        private static int connectionsAllowedAtOnce = 4;

        public static int ConcurrentConnections
        {
            get
            {
                lock (typeof(ConnectionLimiter))
                {
                    return connectionsAllowedAtOnce;
                }
            }
            set
            {
                lock (typeof(ConnectionLimiter))
                {
                    connectionsAllowedAtOnce = value;
                }
            }
        }

        public static void StartConnection(CancellationToken cancellationToken)
        {
            bool isBusy;
            do
            {
                // Cancellation is checked before every attempt, so a waiting caller leaves with
                // OperationCanceledException without having taken a slot.
                cancellationToken.ThrowIfCancellationRequested();
                // The slot is taken under the lock that finds it free, so that two callers cannot
                // both take the last one.
                lock (typeof(ConnectionLimiter))
                {
                    isBusy = currentRunningConnections >= connectionsAllowedAtOnce;
                    if (!isBusy)
                        currentRunningConnections++;
                }
                if (isBusy)
                    Thread.Sleep(50);
            } while (isBusy);
        }

        public static void StopConnection(TimeSpan elapsed, long? bytesRead)
        {
            lock (typeof(ConnectionLimiter))
            {
                // Each call frees one slot whether or not one was taken, so calls must pair one to
                // one with StartConnection.
                currentRunningConnections--;
            }
        }

        public static int CurrentConnections
        {
            get
            {
                lock (typeof(ConnectionLimiter))
                {
                    return currentRunningConnections;
                }
            }
        }
    }

    public static class ConnectionLimiterDispatcher
    {
        public static event ConnectionStartingDelegate ConnectionStarting;
        public static event ConnectionDoneDelegate ConnectionDone;

        public static object StartConnection(CancellationToken cancellationToken)
        {
            if (ConnectionStarting != null)
                ConnectionStarting(cancellationToken);

            // Create a token that records the start time
            return new ConnectionToken();
        }

        public static void StopConnection(object token, long? bytesRead)
        {
            // The token must be the object StartConnection returned, since it is cast back to
            // ConnectionToken to read its stopwatch.
            if (ConnectionDone != null)
                ConnectionDone(((ConnectionToken)token).start.Elapsed, bytesRead);
        }

        private sealed class ConnectionToken
        {
            /// <summary>
            /// The stopwatch starts when the token is created, after the ConnectionStarting
            /// handlers have returned, so time spent in them is not part of the elapsed time
            /// reported on ConnectionDone.
            /// </summary>
            internal Stopwatch start = Stopwatch.StartNew();
        }
    }
}
