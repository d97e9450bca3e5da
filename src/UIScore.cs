/*
 * Writes the Score and TopScore stats into two labels at Start and again on every later enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;

public class UIScore : MonoBehaviour
{
    private bool hasStarted = false;
    void OnEnable()
    {
        // On first activation OnEnable runs before Start, which does the read itself; later
        // enables call Start to refresh the labels.
        if (!hasStarted)
        {
            return;
        }
        Start();
    }

    public Text lastScore;
    public Text bestScore;

    // Use this for initialization
    void Start()
    {
        hasStarted = true;
        lastScore.text = Singleton<StatManager>.Instance.GetStatFromName("Score").value.ToString();
        bestScore.text = Singleton<StatManager>.Instance.GetStatFromName("TopScore").value.ToString();
    }
}
