namespace Alrenix.Framework.Utility
{
    /// <summary>
    /// Plain-class singleton, made on first use.
    /// </summary>
    public class SingletonClass<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }

        public static bool InstanceExists()
        {
            return instance != null;
        }
    }
}
