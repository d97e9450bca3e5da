// Stand-in for the MEC coroutine package: coroutines of IEnumerator<float> stepped each frame on a
// hidden object that survives scene loads; a yielded value is the game time to resume at.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        private static Timing runner;
        private readonly List<IEnumerator<float>> routines = new List<IEnumerator<float>>();

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        /// <summary>
        /// Runs the first step at once, the rest from the next frame on.
        /// </summary>
        public static void RunCoroutine(IEnumerator<float> coroutine)
        {
            if (runner == null)
            {
                var go = new GameObject("MEC Timing");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<Timing>();
            }
            runner.Advance(coroutine);
        }

        private void Advance(IEnumerator<float> coroutine)
        {
            if (coroutine.MoveNext())
            {
                routines.Add(coroutine);
            }
        }

        void Update()
        {
            foreach (IEnumerator<float> coroutine in routines.Where(r => r.Current <= Time.time).ToList())
            {
                routines.Remove(coroutine);
                Advance(coroutine);
            }
        }
    }
}
