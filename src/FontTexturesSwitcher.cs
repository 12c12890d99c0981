/*
 * On Awake, puts texturesHD[i] on the shared material of materials[i], and skips the whole step
 * when the first texture is unset.
 */
using UnityEngine;

public class FontTexturesSwitcher : MonoBehaviour
{
	public GameObject[] materials;

	public Texture[] texturesHD;

	public void Awake()
	{
		if (!(texturesHD[0] == null))
		{
			for (int i = 0; i < materials.Length; i++)
			{
				materials[i].renderer.sharedMaterial.mainTexture = texturesHD[i];
			}
		}
	}
}
