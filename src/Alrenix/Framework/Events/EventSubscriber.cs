/*
 * Forwards a named event from the GameEventManager singleton to a UnityEvent set in the Inspector.
 * It subscribes in Start and unsubscribes in OnDestroy, and OnEvent drops the sender and arguments
 * and invokes onEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Events
{

    public class EventSubscriber : MonoBehaviour
    {

        #region Private Variables
        [SerializeField]
        private string eventName;
        [SerializeField]
        private UnityEvent onEvent;
        #endregion Private Variables

        #region Unity Methods

        // Use this for initialization
        void Start()
        {
            SingletonClass<GameEventManager>.Instance.Subscribe(this.eventName, this.OnEvent);
        }
        // Update is called once per frame
        void Update()
        {

        }

        void OnDestroy()
        {
            // Unsubscribes only when the manager instance exists, so teardown does not go through
            // Instance when there is none.
            if (SingletonClass<GameEventManager>.InstanceExists())
            {
                SingletonClass<GameEventManager>.Instance.Unsubscribe(this.eventName, this.OnEvent);
            }
        }

        #endregion Unity Methods

        #region Event Subscribers
        private void OnEvent(object _sender, GameEventArgs _args)
        {
            onEvent.Invoke();
        }
        #endregion Event Subscribers
    }
}
