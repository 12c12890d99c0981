using UnityEngine;

/// <summary>
/// A test scene for music: it mutes three tracks at start, then number keys play or stop the two
/// ambient tracks and Space toggles music.
/// </summary>
public class SoundTest : MonoBehaviour
{
	private void Start () 
	{
		SoundManager.Instance.ChangeVolumeImmediately("Credits", 0.0f);
		SoundManager.Instance.ChangeVolumeImmediately("AmbientLake", 0.0f);
		SoundManager.Instance.ChangeVolumeImmediately("AmbientDay", 0.0f);
	}
	
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Alpha1))
		{
		    SoundManager.Instance.PlayMusic("AmbientDay", 1.0f, 3.0f, true);
		}
		if (Input.GetKeyUp(KeyCode.Alpha2))
		{
		    SoundManager.Instance.PlayMusic("AmbientLake", 1.0f, 3.0f, true);
		}
		if (Input.GetKeyUp(KeyCode.Alpha3))
		{
		    SoundManager.Instance.StopMusic("AmbientDay");
		}
		if (Input.GetKeyUp(KeyCode.Alpha4))
		{
		    SoundManager.Instance.StopMusic("AmbientLake");
		}
		if (Input.GetKeyUp(KeyCode.Alpha5))
		{
		    // Key 5 uses the parameterless overload, which is not given a track name.
		    SoundManager.Instance.StopMusic();
		}
		if (Input.GetKeyUp(KeyCode.Space))
		{
			SoundManager.Instance.MusicEnabled = !SoundManager.Instance.MusicEnabled;
		}
	}
}
