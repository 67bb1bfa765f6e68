// Stand-in for the Unity engine: camera, renderers, animator with host-given states, and audio bookkeeping (no sound).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float orthographicSize = 5f;
    public Rect rect = new Rect(0f, 0f, 1f, 1f);
}

public class Renderer : Behaviour { }

public class SpriteRenderer : Renderer
{
    public Color color = Color.white;
    public Sprite sprite;
}

public class Sprite : Object { }

public class Material : Object
{
    public Material() { }
    public Material(string name) { this.name = name; }
}

public class Animator : Behaviour
{
    [Serializable]
    class State { public string name, next; public float length; public float[] times; public string[] methods; }

    [SerializeField] List<State> states = new List<State>();
    State current;
    float stateTime;

    // For the host: the first state added is the default; `next` follows when the state's time reaches its length;
    // each event calls a method (no arguments, private too) on every MonoBehaviour of this object at its time.
    public void AddState(string name, float length, string next = null, params (float time, string method)[] events)
    {
        var s = new State { name = name, length = length, next = next, times = new float[events.Length], methods = new string[events.Length] };
        for (int i = 0; i < events.Length; i++) { s.times[i] = events[i].time; s.methods[i] = events[i].method; }
        states.Add(s);
    }

    State Current => current ??= states.Count > 0 ? states[0] : null;

    public void Play(string stateName)
    {
        State s = states.Find(x => x.name == stateName);
        if (s is null) return;
        current = s;
        stateTime = 0f;
    }

    /// <summary>
    /// The transition duration is ignored and the state switches at once in this stub; Unity blends
    /// over that fraction of the state's length.
    /// </summary>
    public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);

    /// <summary>
    /// layerIndex is ignored here and the single state list is reported, unlike Unity, which reads
    /// the given layer.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
        State s = Current;
        if (s is null) return default;
        return new AnimatorStateInfo(s.name, s.length, s.length > 0f ? stateTime / s.length : 1f);
    }

    internal void Tick(float dt)
    {
        State s = Current;
        if (s is null || dt <= 0f) return;
        float prev = stateTime;
        stateTime += dt;
        for (int i = 0; i < s.times.Length; i++)
        {
            float at = s.times[i];
            if ((prev == 0f ? at < 0f : at <= prev) || at > stateTime) continue;
            var comps = gameObject.components.ToArray();
            foreach (var c in comps) if (c is MonoBehaviour b && !b.destroyed) EngineHost.Send(b, s.methods[i]);
            if (current != s || destroyed) return;
        }
        if (stateTime >= s.length && s.next is not null) Play(s.next);
    }
}

public readonly struct AnimatorStateInfo
{
    readonly string state;
    public float length { get; }
    public float normalizedTime { get; }
    internal AnimatorStateInfo(string state, float length, float normalizedTime) { this.state = state; this.length = length; this.normalizedTime = normalizedTime; }
    public bool IsName(string name) => state is not null && state == name;
}

public class AudioClip : Object
{
    AudioClip() { }
    public float length { get; private set; }
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float pitch = 1f, volume = 1f;
    public AudioMixerGroup outputAudioMixerGroup;
    bool playing;

    // The dspTime at which the current play started or is scheduled to start.
    public double scheduledTime { get; private set; }

    public bool isPlaying
    {
        get
        {
            if (!playing || clip is null) return false;
            double now = AudioSettings.dspTime;
            if (now < scheduledTime) return false;
            return loop || pitch == 0f || now < scheduledTime + clip.length / Math.Abs(pitch);
        }
    }

    public void Play() => PlayScheduled(AudioSettings.dspTime);
    public void PlayScheduled(double time) { playing = true; scheduledTime = time; }
    public void Stop() => playing = false;
}

public static class AudioSettings
{
    public static double dspTime => EngineHost.unscaledTime;
}
