using UnityEngine;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine.UI;
using Alrenix.Framework.Events;

public class UICurrencyIngame : MonoBehaviour
{
    private Text currencyText;
    // Use this for initialization
    void Start()
    {
        // Subscribes before the first refresh so later "UpdateCurrency" and "RewardTotalCurrency"
        // events also update the text.
        SingletonClass<GameEventManager>.Instance.Subscribe("UpdateCurrency", UpdateText);
        SingletonClass<GameEventManager>.Instance.Subscribe("RewardTotalCurrency", UpdateText);
        currencyText = GetComponent<Text>();
        UpdateText(this, null);
    }

    StatValue value;

    private void UpdateText(object sender, GameEventArgs args)
    {
        value = Singleton<StatManager>.Instance.GetStatValue("TotalCurrency");

        // A stat that was never set is given 0 so GetValue<int> has a number to return.
        if (value.type == StatDataType.Null)
        {
            value.SetValue(0);
        }
        currencyText.text = value.GetValue<int>().ToString();
    }

    private void OnDestroy()
    {
        // Must undo the subscriptions in Start, or the manager keeps calling into a destroyed
        // component.
        SingletonClass<GameEventManager>.Instance.Unsubscribe("UpdateCurrency", UpdateText);
        SingletonClass<GameEventManager>.Instance.Unsubscribe("RewardTotalCurrency", UpdateText);
    }
}
