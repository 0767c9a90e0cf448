// Stand-in for UniTask's player loop (Cysharp.Threading.Tasks): not Unity code.
// The Unity stand-in's frame calls RunFrame once a frame, after Update.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    internal static class UniTaskLoop
    {
        sealed class Wait
        {
            public UniTaskCompletionSource source;
            public Func<bool> due;          // null: due at once (Yield)
            public CancellationToken token;
            public int frame;               // Time.frameCount when registered
        }

        static List<Wait> waits = new List<Wait>();
        static int generation;

        // Registers a wait; it is looked at from the first frame after the one it was made in.
        internal static UniTask Add(Func<bool> due, CancellationToken token)
        {
            var source = new UniTaskCompletionSource();
            if (token.IsCancellationRequested) source.TrySetCanceled(token);
            else waits.Add(new Wait { source = source, due = due, token = token, frame = UnityEngine.Time.frameCount });
            return source.Task;
        }

        // Runs the continuations due this frame (yields, delays, WaitUntil checks).
        internal static void RunFrame()
        {
            if (waits.Count == 0) return;
            int gen = generation, frame = UnityEngine.Time.frameCount;
            var now = waits;
            var kept = new List<Wait>();
            waits = new List<Wait>();   // what continuations register now waits for the next frame
            foreach (var w in now)
            {
                if (gen != generation) return;   // Reset from a continuation
                if (w.frame >= frame) { kept.Add(w); continue; }
                Exception error = null;
                bool cancel = false, due = true;
                try
                {
                    cancel = w.token.IsCancellationRequested;
                    if (!cancel && w.due != null) due = w.due();
                }
                catch (Exception e) { error = e; }
                if (error != null) w.source.TrySetException(error);
                else if (cancel) w.source.TrySetCanceled(w.token);
                else if (due) w.source.TrySetResult();
                else kept.Add(w);
            }
            if (gen != generation) return;
            kept.AddRange(waits);
            waits = kept;
        }

        // Drops every pending wait (Host.Reset).
        internal static void Reset()
        {
            waits = new List<Wait>();
            generation++;
        }
    }
}
