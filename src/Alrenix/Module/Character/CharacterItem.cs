using UnityEngine;

namespace Alrenix.Module.Character
{
    /// <summary>
    /// A playable character: its model prefab and whether the player has unlocked it.
    /// </summary>
    [CreateAssetMenu(fileName = "CharacterItem", menuName = "Character Item")]
    public class CharacterItem : ScriptableObject
    {
        public GameObject Model;
        public bool unlocked;
    }
}
