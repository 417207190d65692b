using System;
using System.Reflection;

namespace Evritra.XR.Core
{
    /// <summary>
    /// The ultimate Singleton implementation. 
    /// Lazy threadsafe and is able to invoke private constructors
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SingletonLR<T> where T : class
    {
        /// <summary>
        /// One lock and one instance per closed type T, e.g. SingletonLR&lt;A&gt; and
        /// SingletonLR&lt;B&gt; are independent.
        /// </summary>
        private static object _syncRoot = new object();

        private static volatile T _instance;

        protected SingletonLR() { }

        /// <summary>
        /// Gets the single instance of T
        /// </summary>
        public static T Instance
        {
            get
            {
                if (null == _instance)
                {
                    // Checked again under the lock, so racing first readers build only one
                    // instance. The volatile field keeps other threads from seeing a half-built
                    // object.
                    lock (_syncRoot)
                    {
                        if (null == _instance)
                        {
                            var type = typeof(T);
                            // GetConstructors returns only public constructors, so T must declare
                            // every constructor non-public or the first access throws.
                            if (type.GetConstructors().Length > 0)
                                throw new InvalidOperationException($"{type.Name} has accesible constructor, can't enforce singleton behaviour");
                            // The true argument allows the private or protected parameterless
                            // constructor to run.
                            _instance = (T)Activator.CreateInstance(type, true);
                        }
                    }
                }

                return _instance;
            }
        }
    }
}
