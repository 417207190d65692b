// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject, Permission) and the Java classes it reaches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Calls into the Java-side stand-ins below by name.</summary>
    public class AndroidJavaObject
    {
        private protected readonly Type _type;
        private readonly object _object;

        private protected AndroidJavaObject(Type type, object obj) { _type = type; _object = obj; }

        public T Call<T>(string methodName, params object[] args) => Invoke<T>(_object, methodName, args);

        private protected T Invoke<T>(object target, string methodName, object[] args)
        {
            var method = _type.GetMethod(methodName) ?? throw new MissingMethodException(_type.FullName, methodName);
            return Wrap<T>(method.Invoke(target, args.Select(a => a is AndroidJavaObject j ? j._object : a).ToArray()));
        }

        private protected static T Wrap<T>(object value) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)(value == null ? null : new AndroidJavaObject(value.GetType(), value)) : (T)value;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(typeof(AndroidJavaClass).Assembly.GetType(className) ?? throw new TypeLoadException("java.lang.ClassNotFoundException: " + className), null) { }

        public T GetStatic<T>(string fieldName) => Wrap<T>(_type.GetField(fieldName).GetValue(null));

        public T CallStatic<T>(string methodName, params object[] args) => Invoke<T>(null, methodName, args);
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        private static readonly HashSet<string> s_granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission)
        {
            lock (s_granted) return s_granted.Contains(permission);
        }

        /// <summary>The dialog is the user's: the host answers it with Grant.</summary>
        public static void RequestUserPermission(string permission) { }

        /// <summary>For the host: the user grants the permission.</summary>
        public static void Grant(string permission)
        {
            lock (s_granted) s_granted.Add(permission);
        }

        internal static void Reset()
        {
            lock (s_granted) s_granted.Clear();
        }
    }
}

namespace com.unity3d.player
{
    /// <summary>Java side: the player that holds the app's activity.</summary>
    public static class UnityPlayer
    {
        public static readonly object currentActivity = new object();
    }
}

namespace com.evritra.xrtoolkit.plugin
{
    /// <summary>Java side: the toolkit's Android plugin; the glasses' state is what the host sets.</summary>
    public class DeviceManager
    {
        private static DeviceManager s_instance;

        public static bool GlassConnected { get; set; }

        public static DeviceManager getInstance(object activity) => activity == null ? null : s_instance ??= new DeviceManager();

        public bool getOBGlassConnectionState() => GlassConnected;
    }
}
