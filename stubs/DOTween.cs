// Stand-in for DOTween's DOTweenAnimation component: a real move tween of its object's local
// position between the rest position (taken at Awake) and endValueV3, advanced each frame in game
// time.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = string.Empty;
        public float duration = 1f;
        public Vector3 endValueV3;

        private Vector3 rest;
        private float progress;
        private int direction;

        void Awake()
        {
            rest = transform.localPosition;
        }

        void Update()
        {
            if (direction != 0)
            {
                progress = System.Math.Clamp(progress + direction * Time.deltaTime / duration, 0f, 1f);
                Apply();
                if (progress == 0f || progress == 1f)
                {
                    direction = 0;
                }
            }
        }

        private void Apply()
        {
            transform.localPosition = Vector3.Lerp(rest, endValueV3, progress);
        }

        /// <summary>
        /// Plays from the start; fromHere makes the current position the start.
        /// </summary>
        public void DORestart(bool fromHere = false)
        {
            if (fromHere)
            {
                rest = transform.localPosition;
            }
            progress = 0f;
            direction = 1;
            Apply();
        }

        public void DOPlay()
        {
            direction = 1;
        }

        public void DOPlayBackwards()
        {
            direction = -1;
        }

        public void DOComplete()
        {
            progress = 1f;
            direction = 0;
            Apply();
        }

        public void DORewind()
        {
            progress = 0f;
            direction = 0;
            Apply();
        }

        /// <summary>
        /// Restarts this object's tweens that carry the id.
        /// </summary>
        public void DORestartById(string tweenId)
        {
            foreach (DOTweenAnimation anim in GetComponents<DOTweenAnimation>())
            {
                if (anim.id == tweenId)
                {
                    anim.DORestart();
                }
            }
        }
    }
}
