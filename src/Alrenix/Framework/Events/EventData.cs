/*
 * Asset that holds a list of event names set in the Inspector. GetEventNames returns an empty
 * array instead of null when none are set, so callers can loop over the result without a null
 * check.
 */
using UnityEngine;

namespace Alrenix.Framework.Events
{
    [CreateAssetMenu(fileName = "EventData", menuName = "Event Data")]
    public class EventData : ScriptableObject
    {
        #region Private Variables
        [SerializeField]
        private string[] eventNames;

        #endregion Private Variables

        #region Public Methods
        public string[] GetEventNames()
        {
            if (eventNames == null)
                return new string[0];
            return eventNames;
        }
        #endregion Public Methods

    }
}
