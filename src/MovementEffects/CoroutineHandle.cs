/*
 * Empty sealed class; carries no state or members.
 */
namespace MovementEffects
{
    public sealed class CoroutineHandle
    {
    }
}
