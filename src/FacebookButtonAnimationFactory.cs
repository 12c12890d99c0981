/*
 * Builds FacebookButtonAnimation instances from four nullable settings marked with TF.Factory.
 * Create passes them on as the target color, duration, parent flag and press flag.
 */
using UnityEngine;

public class FacebookButtonAnimationFactory : TF.ITransformFactory {

	public FacebookButtonAnimationFactory ()
	{
	}

	[TF.Factory]
	public float? Time { get; set; }
	
	[TF.Factory]
	public Color? Target { get; set; }
	
	[TF.Factory]
	public bool? UseParent { get; set; }
	
	[TF.Factory]
	public bool? Press { get; set; }

	/// <summary>
	/// The casts throw if Time, Target, UseParent or Press is still null.
	/// </summary>
	public ITransform Create (){
		return new FacebookButtonAnimation(
						(Color) Target,
                        (float) Time,
                        (bool) UseParent,
                        (bool) Press);
	}
	
	/// <summary>
	/// Nothing is preset here, so all four settings must be assigned before Create.
	/// </summary>
	public void LoadDefaultValues (){
	}
	
	public string Name{
		get{ return "Facebook button transform transform"; }
	}
}
