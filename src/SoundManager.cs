using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays sounds and music by name. Each name has its own AudioSource, playing the AudioClip
/// Resources/Sounds/name; a missing clip plays nothing. Fades move a source's volume toward its
/// target over the given seconds. While sound (or music) is disabled nothing of it plays; music
/// asked for meanwhile starts when music is enabled again.
/// </summary>
public class SoundManager : MonoBehaviour
{
	#region Nested types

	private class Track
	{
		public AudioSource Source;
		public bool IsMusic;
		public bool Requested;
		public float Volume;
		public float FadeSpeed;
		public bool StopWhenFaded;
	}

	#endregion Nested types

	#region Constants

	private const string SoundsDirectory = "Sounds/";

	#endregion Constants

	#region Fields

	private static SoundManager instance;

	private readonly Dictionary<string, Track> tracks = new Dictionary<string, Track>();

	private bool soundEnabled = true;

	private bool musicEnabled = true;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Created on first use as a new GameObject if none exists.
	/// </summary>
	public static SoundManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("SoundManager").AddComponent<SoundManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	/// <summary>
	/// Turning sound off stops every sound that plays.
	/// </summary>
	public bool SoundEnabled
	{
		get { return soundEnabled; }
		set
		{
			soundEnabled = value;
			if (!value)
			{
				foreach (Track track in tracks.Values)
				{
					if (!track.IsMusic)
					{
						Stop(track);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turning music off silences it; turning it on again restarts the music still asked for.
	/// </summary>
	public bool MusicEnabled
	{
		get { return musicEnabled; }
		set
		{
			musicEnabled = value;
			foreach (Track track in tracks.Values)
			{
				if (!track.IsMusic || !track.Requested)
				{
					continue;
				}
				if (value)
				{
					Begin(track, track.Volume, 0f);
				}
				else if (track.Source.isPlaying)
				{
					track.Source.Stop();
				}
			}
		}
	}

	#endregion Properties

	#region Public methods

	public void PlaySound(string name)
	{
		PlaySound(name, 1f, 0f, false);
	}

	public void PlaySound(string name, float volume, float fade, bool loop)
	{
		PlaySound(name, volume, fade, loop, true);
	}

	/// <summary>
	/// fade is the fade-in time in seconds. Without restart a sound that already plays goes on.
	/// </summary>
	public void PlaySound(string name, float volume, float fade, bool loop, bool restart)
	{
		if (!soundEnabled)
		{
			return;
		}
		Track track = GetTrack(name, false);
		if (track == null || (!restart && track.Source.isPlaying))
		{
			return;
		}
		track.Source.loop = loop;
		if (restart)
		{
			track.Source.Stop();
		}
		Begin(track, volume, fade);
	}

	public void StopSound(string name)
	{
		StopSound(name, 0f);
	}

	public void StopSound(string name, float fade)
	{
		Track track;
		if (tracks.TryGetValue(name, out track))
		{
			FadeOut(track, fade);
		}
	}

	public void PauseSound(string name)
	{
		Track track;
		if (tracks.TryGetValue(name, out track) && track.Source.isPlaying)
		{
			track.Source.Pause();
		}
	}

	public void UnpauseSound(string name)
	{
		Track track;
		if (tracks.TryGetValue(name, out track) && track.Requested && !track.Source.isPlaying)
		{
			track.Source.Play();
		}
	}

	public void PlayMusic(string name)
	{
		PlayMusic(name, 1f, 0f);
	}

	public void PlayMusic(string name, float volume, float fade)
	{
		PlayMusic(name, volume, fade, true);
	}

	/// <summary>
	/// Several pieces of music may play at once (for example the day and lake ambience).
	/// </summary>
	public void PlayMusic(string name, float volume, float fade, bool loop)
	{
		Track track = GetTrack(name, true);
		if (track == null)
		{
			return;
		}
		track.Source.loop = loop;
		if (musicEnabled)
		{
			Begin(track, volume, fade);
		}
		else
		{
			track.Requested = true;
			track.Volume = volume;
		}
	}

	public void StopMusic()
	{
		foreach (Track track in tracks.Values)
		{
			if (track.IsMusic)
			{
				Stop(track);
			}
		}
	}

	public void StopMusic(string name)
	{
		StopMusic(name, 0f);
	}

	public void StopMusic(string name, float fade)
	{
		Track track;
		if (tracks.TryGetValue(name, out track) && track.IsMusic)
		{
			FadeOut(track, fade);
		}
	}

	/// <summary>
	/// Sets the volume of the named sound or music at once, stopping any fade.
	/// </summary>
	public void ChangeVolumeImmediately(string name, float volume)
	{
		Track track;
		if (tracks.TryGetValue(name, out track))
		{
			track.Volume = volume;
			track.FadeSpeed = 0f;
			track.Source.volume = volume;
		}
	}

	#endregion Public methods

	#region Unity functions

	public void Update()
	{
		foreach (Track track in tracks.Values)
		{
			if (track.FadeSpeed <= 0f)
			{
				continue;
			}
			float target = track.StopWhenFaded ? 0f : track.Volume;
			float volume = track.Source.volume;
			float step = track.FadeSpeed * Time.deltaTime;
			if (Mathf.Abs(target - volume) <= step)
			{
				track.Source.volume = target;
				track.FadeSpeed = 0f;
				if (track.StopWhenFaded)
				{
					track.Source.Stop();
				}
			}
			else
			{
				track.Source.volume = volume + Mathf.Sign(target - volume) * step;
			}
		}
	}

	#endregion Unity functions

	#region Private methods

	/// <summary>
	/// The track of the name, made on first use; null when there is no clip of that name.
	/// </summary>
	private Track GetTrack(string name, bool isMusic)
	{
		Track track;
		if (tracks.TryGetValue(name, out track))
		{
			track.IsMusic = isMusic;
			return track;
		}
		AudioClip clip = Resources.Load(SoundsDirectory + name) as AudioClip;
		if (clip == null)
		{
			return null;
		}
		track = new Track();
		track.Source = gameObject.AddComponent<AudioSource>();
		track.Source.clip = clip;
		track.IsMusic = isMusic;
		tracks[name] = track;
		return track;
	}

	private void Begin(Track track, float volume, float fade)
	{
		track.Requested = true;
		track.Volume = volume;
		track.StopWhenFaded = false;
		if (fade > 0f)
		{
			if (!track.Source.isPlaying)
			{
				track.Source.volume = 0f;
			}
			track.FadeSpeed = volume / fade;
		}
		else
		{
			track.FadeSpeed = 0f;
			track.Source.volume = volume;
		}
		if (!track.Source.isPlaying)
		{
			track.Source.Play();
		}
	}

	private void FadeOut(Track track, float fade)
	{
		if (fade <= 0f || !track.Source.isPlaying)
		{
			Stop(track);
			return;
		}
		track.Requested = false;
		track.StopWhenFaded = true;
		track.FadeSpeed = track.Source.volume / fade;
	}

	private void Stop(Track track)
	{
		track.Requested = false;
		track.FadeSpeed = 0f;
		track.StopWhenFaded = false;
		track.Source.Stop();
	}

	#endregion Private methods
}
