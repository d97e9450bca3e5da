using System;

namespace Alrenix.Framework.Stats
{
    /// <summary>
    /// A stat's value. It is a value type, so a copy handed out never changes the stored stat.
    /// </summary>
    [Serializable]
    public struct StatValue
    {
        public StatDataType type;
        private int intValue;

        public void SetValue(int value)
        {
            type = StatDataType.Int;
            intValue = value;
        }

        public T GetValue<T>()
        {
            return (T)(object)intValue;
        }

        public override string ToString()
        {
            return intValue.ToString();
        }
    }
}
