using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Stats
{
    /// <summary>
    /// Loads each stat from the save file, keeps it following its event and the "Reward" + name
    /// event, and saves them all on request, one key per stat.
    /// </summary>
    public class StatManager : Singleton<StatManager>
    {
        public StatsData stats;

        protected override void AwakeSingleton()
        {
            foreach (Stat stat in stats.stats)
            {
                if (ES2.Exists(stat.name))
                {
                    stat.value.SetValue(ES2.Load<int>(stat.name));
                }
                GameEventManager.Instance.Subscribe(stat.GetStatEvent(), stat.OnStatEvent);
                GameEventManager.Instance.Subscribe("Reward" + stat.name, stat.OnRewardEvent);
            }
        }

        public Stat GetStatFromName(string statName)
        {
            return stats.GetStat(statName);
        }

        /// <summary>
        /// A copy of the value; Null for an unknown name.
        /// </summary>
        public StatValue GetStatValue(string statName)
        {
            Stat stat = stats.GetStat(statName);
            return stat == null ? new StatValue() : stat.value;
        }

        public void SaveAllStats()
        {
            foreach (Stat stat in stats.stats)
            {
                if (stat.value.type != StatDataType.Null)
                {
                    ES2.Save(stat.value.GetValue<int>(), stat.name);
                }
            }
        }
    }
}
