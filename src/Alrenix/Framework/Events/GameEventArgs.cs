using System;

namespace Alrenix.Framework.Events
{
    /// <summary>
    /// The values sent with a named event, read by position.
    /// </summary>
    public class GameEventArgs : EventArgs
    {
        private readonly object[] args;

        public GameEventArgs(params object[] args)
        {
            this.args = args;
        }

        public object GetArg(int index)
        {
            return args[index];
        }
    }
}
