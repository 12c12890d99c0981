// Stand-in for UnityEngine's legacy particles (ParticleEmitter, EllipsoidParticleEmitter, ParticleAnimator) and audio
// (AudioSource, AudioClip): plain, holds what the code sets; nothing is simulated, drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool enabled = true;
        public bool emit = true;
        public float minSize = 0.1f, maxSize = 0.1f;
        public float minEnergy = 3f, maxEnergy = 3f;
        public float minEmission = 50f, maxEmission = 50f;
        public float emitterVelocityScale = 0.05f;
        public Vector3 worldVelocity, localVelocity, rndVelocity;
        public bool useWorldSpace = true;
        public bool rndRotation;
        public float angularVelocity, rndAngularVelocity;

        /// <summary>Bursts requested through Emit (no particles exist here).</summary>
        public int particleCount { get; private set; }

        public void Emit() => particleCount += (int)Random.Range(minEmission, maxEmission);
        public void Emit(int count) => particleCount += count;
        public void ClearParticles() => particleCount = 0;
    }

    public class EllipsoidParticleEmitter : ParticleEmitter
    {
        public Vector3 ellipsoid = Vector3.one;
        public bool oneShot;
        public float minEmitterRange;
    }

    public class ParticleAnimator : Component
    {
        public bool doesAnimateColor = true;
        public Vector3 worldRotationAxis, localRotationAxis;
        public float sizeGrow;
        public Vector3 rndForce, force;
        public float damping = 1f;
        public bool autodestruct;
        public Color[] colorAnimation = new Color[5];
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Seconds (0 when unknown).</summary>
        public float length { get; }
    }

    /// <summary>Plays nothing; isPlaying is true from Play until Stop/Pause, or until a known clip length has passed.</summary>
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        public bool isPlaying => playing && (loop || clip == null || clip.length <= 0f || Time.time - startTime < clip.length);

        public float time => playing ? Time.time - startTime : 0f;

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Play(ulong delay) => Play();
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }
}
