/*
 * While a revive is offered, counts the timer down and declines the revive once it drops below
 * zero. Close plays the child tweens backwards and hides the first child 0.4 s later.
 */
using UnityEngine;
using DG.Tweening;

public class ReviveUI : MonoBehaviour
{
    [HideInInspector]
    public float timer;

    public static ReviveUI _;

    // Use this for initialization
    void Start()
    {
        _ = this;
    }

    public void ReviveButton()
    {
        Revive._.OnReviveButton();
    }

    void Update()
    {
        if (Revive._.Active)
        {
            if (timer >= 0.0f)
            {
                timer -= Time.deltaTime;
            }

            // DoNotRevive clears Active, so the decline fires only once. For example, a 5 s timer
            // expires after 5 s of scaled time.
            if (timer < 0.0f)
            {
                Revive._.DoNotRevive();
            }
        }
    }

    public void Close()
    {
        Invoke("DoClose", 0.4f);
        foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>())
        {
            anim.DOComplete();
            anim.DOPlayBackwards();
        }
    }

    private void DoClose()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
