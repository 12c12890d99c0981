/*
 * Places a decorative object on the planet's rim at a given angle, scales it randomly and pushes
 * it behind the planet along z by Depth. Awake sets a first random scale, and
 * SetPositionImmediately later replaces it with a random factor times the tower height from the
 * current balance.
 */
using UnityEngine;

public class BackgroundObject : MonoBehaviour
{
	public float Depth = 3;

	public float MinHeightPercent = 1;
	public float MaxHeightPercent = 1;

	public float MinSize = 1;
	public float MaxSize = 1;

	public void Awake()
	{
		float scale = 5 * Random.Range(MinSize, MaxSize);
		transform.localScale = scale*Vector3.one;
	}

	public void SetPositionImmediately(float position)
	{
		// With the default Depth of 3 the object ends up 5 units past the planet's z.
		float z = Map.Instance.Planet.transform.position.z + 2f + Depth;

		transform.localScale = Random.Range(MinSize, MaxSize) * Balance.CurrentBalance.TowerHeight * Vector3.one;

		position = CircleHelper.ToBaseAngle(position);
		float heightPercent = Random.Range(MinHeightPercent, MaxHeightPercent);
		Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius*heightPercent, position);
		transform.up = offset.ToVector3().normalized;
		// Assigning transform.up can tilt the object about x or y, so only the z rotation is kept
		// to leave it flat in the play plane.
		transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, transform.rotation.eulerAngles.z));
		transform.position = (Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset).ToVector3();
		transform.position = new Vector3(transform.position.x, transform.position.y, z);
	}

}
