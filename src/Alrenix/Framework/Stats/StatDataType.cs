namespace Alrenix.Framework.Stats
{
    /// <summary>
    /// What a StatValue holds: Null for a value that was never set.
    /// </summary>
    public enum StatDataType
    {
        Null,
        Int
    }
}
