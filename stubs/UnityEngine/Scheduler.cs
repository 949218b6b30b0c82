// Part of the engine stand-in: runs coroutines frame by frame with the engine's yield rules.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scheduler
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { Owner = owner };
            // A null routine gives an already finished Coroutine here; Unity's StartCoroutine
            // throws NullReferenceException instead.
            if (routine == null)
            {
                co.Done = true;
                return co;
            }
            co.Routines.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (ReferenceEquals(co.Owner, owner))
                {
                    co.Done = true;
                }
            }
        }

        internal static void Clear()
        {
            running.Clear();
        }

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.Done && IsReady(co, phase))
                {
                    Advance(co);
                }
            }
            running.RemoveAll(c => c.Done);
        }

        private static bool IsReady(Coroutine co, Phase phase)
        {
            object waiting = co.Waiting;
            bool laterFrame = co.WaitFrame < EngineLoop.FrameCount;
            switch (phase)
            {
                case Phase.Fixed:
                    return waiting is WaitForFixedUpdate && laterFrame;
                case Phase.EndOfFrame:
                    return waiting is WaitForEndOfFrame;
            }
            switch (waiting)
            {
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _:
                    return false;
                case WaitForSeconds _:
                    return laterFrame && EngineLoop.Time >= co.ResumeAt;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other:
                    return other.Done;
                default:
                    return laterFrame;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Routines.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Done = true;
                    return;
                }
                if (co.Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.Routines.Pop();
                    if (co.Routines.Count == 0)
                    {
                        co.Done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                co.Waiting = current;
                co.WaitFrame = EngineLoop.FrameCount;
                switch (current)
                {
                    case WaitForSeconds wait:
                        co.ResumeAt = EngineLoop.Time + wait.Seconds;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting)
                        {
                            continue;
                        }
                        return;
                    case IEnumerator nested:
                        co.Routines.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.Done)
                        {
                            continue;
                        }
                        return;
                    default:
                        return;
                }
            }
        }
    }
}
