// Stand-in for the Unity engine (UnityEngine.UI.Slider): plain, no handle to drag. Keeps its value within
// its range and raises onValueChanged when the value changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : UIBehaviour
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField]
		private float m_MinValue = 0f;
		[SerializeField]
		private float m_MaxValue = 1f;
		[SerializeField]
		protected float m_Value;
		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value, true); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value, true); }
		}

		public virtual float value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			// Only clamps to the range; Unity's Slider also rounds here when its wholeNumbers
			// option is on, and this stub has no such option.
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback && m_OnValueChanged != null)
				m_OnValueChanged.Invoke(newValue);
		}
	}
}
