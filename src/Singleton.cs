using System.Reflection;
using UnityEngine;

namespace Evritra.XR.Core
{
    /// <summary>
    /// Base class for a MonoBehaviour that must be singleton.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        /// <summary>
        /// The instance of this singleton class
        /// </summary>
        public static T Instance { get; protected set; }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected virtual void Awake()
        {
            // The first instance to wake wins. Later ones are not registered and not destroyed
            // here, so subclasses must remove them if needed.
            if (Instance == null)
            {
                Instance = (T)this;
            }
        }

        /// <summary>
        /// this function is called when the MonoBehaviour object is destroyed
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected virtual void OnDestroy()
        {
            // The object cast compares references, bypassing Unity's overloaded equality that
            // treats destroyed objects as null. Only the registered instance clears Instance.
            if (Instance != (object)this)
            {
                return;
            }
            Instance = null;
        }
    }
}
