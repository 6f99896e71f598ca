// Stand-in for CielaSpike's Thread Ninja: StartCoroutineAsync runs the routine as a plain coroutine on the
// engine loop, and the Ninja.JumpBack / Ninja.JumpToUnity markers just wait one frame (no real threads).
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpBack = new object();
        public static readonly object JumpToUnity = new object();
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutine(routine);
        }
    }
}
