// Stand-in for the Unity engine: the audio mixer, holding its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>
    /// Keeps each exposed parameter's value, such as a channel's volume in dB.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_values.TryGetValue(name, out value);
        }
    }
}
