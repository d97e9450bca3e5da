/*
 * Button handler that sets up the character first and then starts the run.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartPlayerRun : MonoBehaviour
{
    public void ButtonPressed()
    {
        PlayerSetupManager._.SetupCharacter();
        PlayerController._.StartRun();
    }
}
