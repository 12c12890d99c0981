/*
 * Slides a texture horizontally on the material at materialIndex, driven by a coroutine started in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackAnimation : MonoBehaviour
{
	public int materialIndex;

	public float trackSpeed = 0.1f;

	public string textureName = "_MainTex";

	private Vector2 uvOffset = Vector2.zero;

	private float frameX;

	private void Start()
	{
		StartCoroutine(DoAnimateTrack());
	}

	private System.Collections.IEnumerator DoAnimateTrack()
	{
		while (true)
		{
			frameX += trackSpeed;
			if (frameX >= 1f)
			{
				frameX -= 1f;
			}
			else if (frameX < 0f)
			{
				frameX += 1f;
			}
			// The offset is the negated phase, so a positive trackSpeed moves the texture toward
			// negative x.
			uvOffset.x = 0f - frameX;
			renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
			yield return new WaitForSeconds(0.05f);
		}
	}
}
