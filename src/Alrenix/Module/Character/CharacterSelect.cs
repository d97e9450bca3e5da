using UnityEngine;

namespace Alrenix.Module.Character
{
    /// <summary>
    /// Holds the character the player plays with.
    /// </summary>
    public class CharacterSelect : MonoBehaviour
    {
        public static CharacterSelect _;
        public CharacterItem SelectedCharacter;

        void Awake()
        {
            _ = this;
        }
    }
}
