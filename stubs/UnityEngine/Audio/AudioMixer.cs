// Stand-in for Unity's audio mixer (UnityEngine.Audio): exposed values are kept; no sound device.
// A ScriptableObject here, so the program can make one with CreateInstance.
using System.Collections.Generic;

namespace UnityEngine.Audio;

public class AudioMixer : ScriptableObject
{
    readonly Dictionary<string, float> values = new();

    public bool SetFloat(string name, float value)
    {
        values[name] = value;
        return true;
    }

    public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
}
