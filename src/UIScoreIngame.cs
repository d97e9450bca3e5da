using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework.Stats;

public class UIScoreIngame : MonoBehaviour
{

    private Text scoreText;
    // Use this for initialization
    void Start()
    {
        scoreText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Reads the score every frame, so the text never falls behind ScoreController.
        scoreText.text = ScoreController._.score.ToString();
    }
}
