// Stands in for the Firebase back end's network link (shared by Auth and Database): work is done at once while
// the device is online; while Application.internetReachability is NotReachable its task stays pending and the
// work runs, in order, once reachability comes back.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    internal static class Online
    {
        private static readonly List<Action> waiting = new List<Action>();

        static Online()
        {
            Application.reachabilityChanged += () =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    return;
                Action[] ready;
                lock (waiting)
                {
                    ready = waiting.ToArray();
                    waiting.Clear();
                }
                foreach (Action a in ready)
                    a();
            };
        }

        internal static Task<T> Run<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action run = () =>
            {
                try { done.SetResult(work()); }
                catch (Exception e) { done.SetException(e); }
            };
            lock (waiting)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    waiting.Add(run);
                    return done.Task;
                }
            }
            run();
            return done.Task;
        }
    }
}
