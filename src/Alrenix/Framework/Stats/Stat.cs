using System;
using Alrenix.Framework.Events;
using UnityEngine;

namespace Alrenix.Framework.Stats
{
    /// <summary>
    /// How the first argument of a stat's event changes it.
    /// </summary>
    public enum StatUpdateRule
    {
        Set,
        Add,
        Maximum
    }

    /// <summary>
    /// A named value that follows its event by its rule.
    /// </summary>
    [Serializable]
    public class Stat
    {
        public string name;
        public StatValue value;
        [SerializeField]
        private string statEvent;
        [SerializeField]
        private StatUpdateRule rule;

        public Stat(string name, string statEvent, StatUpdateRule rule)
        {
            this.name = name;
            this.statEvent = statEvent;
            this.rule = rule;
        }

        public string GetStatEvent()
        {
            return statEvent;
        }

        public bool HasCurrency(int amount)
        {
            return value.GetValue<int>() >= amount;
        }

        public void OnStatEvent(object sender, GameEventArgs args)
        {
            int amount = (int)args.GetArg(0);
            int current = value.GetValue<int>();
            if (rule == StatUpdateRule.Add)
            {
                amount += current;
            }
            else if (rule == StatUpdateRule.Maximum && value.type != StatDataType.Null)
            {
                amount = Math.Max(amount, current);
            }
            value.SetValue(amount);
        }

        public void OnRewardEvent(object sender, GameEventArgs args)
        {
            value.SetValue(value.GetValue<int>() + (int)args.GetArg(0));
        }
    }
}
