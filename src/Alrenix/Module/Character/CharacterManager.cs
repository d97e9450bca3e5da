using System.Collections.Generic;
using Alrenix.Framework.Utility;

namespace Alrenix.Module.Character
{
    /// <summary>
    /// The characters on offer and the price of a random unlock.
    /// </summary>
    public class CharacterManager : Singleton<CharacterManager>
    {
        public List<CharacterItem> characters = new List<CharacterItem>();
        public int CharacterBuyCost = 100;

        /// <summary>
        /// True while some character is still locked.
        /// </summary>
        public bool CanUnlockRandomCharacter()
        {
            return characters.Exists(c => !c.unlocked);
        }
    }
}
