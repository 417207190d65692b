using System;

namespace Evritra.XR.Core
{
    /// <summary>
    /// Singleton implementation that is accessed via the <code>Instance</code> property.
    /// Lazy threadsafe singleton. If used as private class member, take care of multiple readers.
    /// </summary>
    public class SingletonClass<T> where T : class, new()
    {
        /// <summary>
        /// The new() constraint forces a public constructor on T, so other code can still create
        /// extra instances. Instance is only the shared one.
        /// </summary>
        private static object _syncRoot = new object();

        private static volatile T _instance;

        protected SingletonClass() { }

        /// <summary>
        /// The instance of T, created on first access.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_syncRoot)
                    {
                        // Checked again under the lock, so only one instance is ever stored.
                        if (null == _instance)
                            _instance = new T();
                    }
                }

                return _instance;
            }
        }
    }
}
