// Stand-in for Unity's Animator and its companions (UnityEngine): AnimatorStateInfo,
// AnimatorControllerParameter(Type), RuntimeAnimatorController, StateMachineBehaviour. No animation
// is played: the Animator holds its parameters and the state last played, whose normalised time runs
// with game time (one-second states) and with Update(deltaTime).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_Length;
        internal float m_Speed;
        internal float m_NormalizedTime;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private const float StateLength = 1f;
        private static readonly uint[] crcTable = BuildCrcTable();

        private Dictionary<int, AnimatorControllerParameter> parameterTable = new Dictionary<int, AnimatorControllerParameter>();
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, int> ints = new Dictionary<int, int>();
        private Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private HashSet<int> knownStates = new HashSet<int>();
        private List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        private int stateHash;
        private float stateStartTime;
        private float stateExtraTime;

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        // A copy made by Instantiate gets its own parameter tables.
        internal override void OnCloned()
        {
            parameterTable = new Dictionary<int, AnimatorControllerParameter>(parameterTable);
            floats = new Dictionary<int, float>(floats);
            ints = new Dictionary<int, int>(ints);
            bools = new Dictionary<int, bool>(bools);
            knownStates = new HashSet<int>(knownStates);
            behaviours = new List<StateMachineBehaviour>(behaviours);
        }

        public bool isInitialized { get { return true; } }

        public AnimatorControllerParameter[] parameters
        {
            get { return new List<AnimatorControllerParameter>(parameterTable.Values).ToArray(); }
        }

        // The engine hashes names with CRC-32; any stable hash serves, this one is CRC-32 too.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            if (name != null)
                foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
                    crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        private static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        private void Declare(int id, string name, AnimatorControllerParameterType type)
        {
            AnimatorControllerParameter p;
            if (!parameterTable.TryGetValue(id, out p))
            {
                p = new AnimatorControllerParameter { name = name ?? id.ToString(), type = type };
                parameterTable[id] = p;
            }
        }

        public void SetTrigger(string name) { Declare(StringToHash(name), name, AnimatorControllerParameterType.Trigger); bools[StringToHash(name)] = true; }
        public void SetTrigger(int id) { Declare(id, null, AnimatorControllerParameterType.Trigger); bools[id] = true; }
        public void ResetTrigger(string name) { Declare(StringToHash(name), name, AnimatorControllerParameterType.Trigger); bools[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { Declare(id, null, AnimatorControllerParameterType.Trigger); bools[id] = false; }

        public void SetBool(string name, bool value) { Declare(StringToHash(name), name, AnimatorControllerParameterType.Bool); bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { Declare(id, null, AnimatorControllerParameterType.Bool); bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }

        public void SetInteger(string name, int value) { Declare(StringToHash(name), name, AnimatorControllerParameterType.Int); ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { Declare(id, null, AnimatorControllerParameterType.Int); ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return ints.TryGetValue(id, out v) ? v : 0; }

        public void SetFloat(string name, float value) { Declare(StringToHash(name), name, AnimatorControllerParameterType.Float); floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { Declare(id, null, AnimatorControllerParameterType.Float); floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            knownStates.Add(stateNameHash);
            stateStartTime = Time.time;
            stateExtraTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime * StateLength;
        }

        // Only states played on this animator are known: no controller asset is loaded.
        public bool HasState(int layerIndex, int stateID) { return knownStates.Contains(stateID); }

        public void Update(float deltaTime) { stateExtraTime += deltaTime * speed; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_FullPath = stateHash;
            info.m_Name = stateHash;
            info.m_Length = StateLength;
            info.m_Speed = speed;
            info.m_NormalizedTime = ((Time.time - stateStartTime) * speed + stateExtraTime) / StateLength;
            return info;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in behaviours)
                if (b is T) return (T)b;
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            foreach (StateMachineBehaviour b in behaviours)
                if (b is T) found.Add((T)b);
            return found.ToArray();
        }
    }
}
