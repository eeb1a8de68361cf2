// Stand-in for Unity's asset types (UnityEngine): TextAsset (text and bytes of a file), ScriptableObject (CreateInstance), and AssetBundle/AssetBundleRequest, which load nothing.
using System;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes;
            this.name = name;
        }

        public byte[] bytes
        {
            get { return (byte[])m_Bytes.Clone(); }
        }

        // The bytes as UTF-8, without a byte order mark.
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.SendMessage("Awake");
            instance.SendMessage("OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        private void SendMessage(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e, this);
                }
                return;
            }
        }
    }

    public class AssetBundle : Object
    {
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
    }
}
