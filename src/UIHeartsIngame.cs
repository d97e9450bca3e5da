using UnityEngine;
using UnityEngine.UI;

public class UIHeartsIngame : MonoBehaviour
{
    private Text heartsText;
    // Use this for initialization
    void Start()
    {
        heartsText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame rather than driven by events, so it always matches the player's
        // current hearts.
        heartsText.text = PlayerController._.hearts.ToString();
    }
}
