// Stand-in for UnityEngine's legacy particles (ParticleEmitter, EllipsoidParticleEmitter, ParticleAnimator) and audio
// (AudioSource, AudioClip): plain, holds what the code sets; nothing is simulated, drawn or heard.

namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool enabled = true;
        public bool emit = true;
        public float minEnergy = 3f, maxEnergy = 3f;
        public float minEmission = 50f, maxEmission = 50f;
        public Vector3 rndVelocity;
        public bool rndRotation;

        /// <summary>A burst of particles: none exist here.</summary>
        public void Emit() { }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter
    {
    }

    public class ParticleAnimator : Component
    {
        public Vector3 force;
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
        public bool loop;

        public bool isPlaying => playing && (loop || clip == null || clip.length <= 0f || Time.time - startTime < clip.length);

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }
}
