using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.Framework.Stats
{
    /// <summary>
    /// The game's stats: names, events and rules.
    /// </summary>
    [CreateAssetMenu(fileName = "StatsData", menuName = "Stats Data")]
    public class StatsData : ScriptableObject
    {
        public List<Stat> stats = new List<Stat>();

        public Stat GetStat(string statName)
        {
            return stats.Find(s => s.name == statName);
        }
    }
}
