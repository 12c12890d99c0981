/*
 * Friend record that Random fills with a name from a fixed list and random invite flags, and with
 * no avatar.
 */
using UnityEngine;
using System;

public class FacebookTmpPlayer{

	public string Name;
	public bool WasInvitedLast24Hours;
	public bool WasInvitedAnyTime;
	public Texture2D Avatar;

    public FacebookTmpPlayer() {
	}
	
	public void Random() {
		Name = RandomName();
        WasInvitedAnyTime = UnityEngine.Random.Range(0, 2) == 1;
        // Integer Range(0, 2) yields 0 or 1, so each flag is a coin flip, and the 24-hour flag can
        // be true only when WasInvitedAnyTime is.
        WasInvitedLast24Hours = WasInvitedAnyTime && UnityEngine.Random.Range(0, 2) == 1;
		Avatar = null;
	}

	private string RandomName(){
        string[] names = {
			"Kaczka dziwaczka",
			"Koziolek Matolek",
			"Bolek",
			"Lolek",
			"Smok Wawelski",
			"Filemon",
			"Papa smurf",
			"Mis Uszatek",
			"Baltazar Gabka",
			"Tosia",
			"Ambrozy Kleks",
			"Reksio",
			"Szewczyk Dratewka",
			"Czesio",
			"Kapitan Bomba"
		};
      
		// Integer Range excludes its upper bound, so the index runs from 0 to 14.
		return names[UnityEngine.Random.Range(0, names.Length)];
	}
}
