// Stand-in for Unity's Slider (UnityEngine.UI): a value kept inside [minValue, maxValue], also readable and
// settable as a 0..1 fraction of that range.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; this.value = m_Value; }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; this.value = m_Value; }
        }

        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }

        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(m_MinValue, m_MaxValue))
                    return 0f;
                return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }
    }
}
