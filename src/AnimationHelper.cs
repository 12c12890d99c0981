using UnityEngine;

/// <summary>
/// A helper class used for animating objects in Unity
/// </summary>
public class AnimationHelper {

    /// <summary>
    /// Rotates the part of the object by specific angle
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="angle">Angle</param>
	public void RotatePart(GameObject go, float angle)
	{
		// Unity's RotateAround(axis, angle) overload takes the angle in radians and turns around
		// the object's own pivot, so this rotates in place about the negative Z axis.
		go.transform.RotateAround(Vector3.back, angle);
	}
	
    /// <summary>
    /// Animates the position of the object using a lineral animation from it's default position the the destination position
    /// Both X and Y components are animated
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultPosition">Default position</param>
    /// <param name="offset">Destination offset</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimatePosition(GameObject go, Vector2 defaultPosition, Vector2 offset, float timeStart, float animLength, float timeAct)
	{
		// Before timeStart nothing is written, so the object keeps whatever position it had; only
		// after the end is the final position forced.
		if(timeAct >= timeStart && timeAct < timeStart + animLength)
		{
			float deltaTime = timeAct - timeStart; 
			// Fraction of the animation elapsed, in [0, 1). For example, start 2, length 4,
			// current time 3 gives 0.25, so a quarter of the offset is applied.
			float lineardt = deltaTime / animLength; 
			float deltax = offset.x * lineardt;
			float deltay = offset.y * lineardt;
			Vector2 newPosition = new Vector2(deltax+defaultPosition.x, deltay+defaultPosition.y);
			
			AnimatePartPosition(go, newPosition);
		}
		else if(timeAct >= timeStart + animLength)
		{
			// Snaps exactly to the destination once the time has passed, so a large final frame
			// step can't leave the object short of it.
			AnimatePartPosition(go, defaultPosition+offset);
		}
	}

    /// <summary>
    /// Animates the position of the object using a lineral animation from it's default position the the destination position
    /// Both X and Y components are animated
    /// 
    /// The object stays in the destination position in the specifed time and animates back to it's default position using another line with different duration time
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultPosition">Default position</param>
    /// <param name="offset">Destination offset</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="animForwardLength">Forward animation duration</param>
    /// <param name="animBackLength">Back animation duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimatePosition(GameObject go, Vector2 defaultPosition, Vector2 offset, float timeStart, float animLength, float animForwardLength, float animBackLength, float timeAct)
	{
		// Timeline: forward leg over [start, start+forward], hold until start+length-back, return
		// leg until start+length, then reset. This assumes forward + back <= length, or the
		// forward branch hides part of the return leg.
		if(timeAct >= timeStart)
		{
			// The check is <=, so at exactly start+forward the full offset is reached; during the
			// hold no branch matches and the last written position stays.
			if(timeAct <= timeStart + animForwardLength)
			{
				float deltaTime = timeAct - timeStart; 
				float lineardt = deltaTime / animForwardLength; 
				float deltax = offset.x * lineardt;
				float deltay = offset.y * lineardt;
				Vector2 newPosition = new Vector2(deltax+defaultPosition.x, deltay+defaultPosition.y);
				
				AnimatePartPosition(go, newPosition);
			}
			else if(timeAct >= timeStart + animLength - animBackLength && timeAct < timeStart + animLength)
			{
				// The return leg is measured from its own start. With start 0, length 1 and back
				// 0.46, the return begins at 0.54, and time 0.77 gives lineardt 0.5.
				float deltaTime = timeAct - (timeStart + animLength - animBackLength);
				float lineardt = deltaTime / animBackLength;

				float deltax = offset.x * lineardt;
				float deltay = offset.y * lineardt;
				// The return moves from destination back toward the default by the same fraction
				// of the offset.
				Vector2 newPosition = new Vector2((defaultPosition.x+offset.x)-deltax, (defaultPosition.y+offset.y)-deltay);

				if(lineardt <= 1)
				{
					AnimatePartPosition(go, newPosition);
				}
			}
			else if(timeAct >= timeStart + animLength)
			{
				// The end state is the default position, not the destination.
				AnimatePartPosition(go, defaultPosition);
			}
		}
	}

    /// <summary>
    /// Animates the position of the object using a lineral animation from it's default angle the the destination angle
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultAngle">Default angle</param>
    /// <param name="angle">Destination angle</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimateRotation(GameObject go, float defaultAngle, float angle, float timeStart, float animLength, float timeAct)
	{
		// Same timing rules as the single-leg AnimatePosition: before the start nothing is
		// written.
		if(timeAct >= timeStart && timeAct < timeStart + animLength)
		{
			float deltaTime = timeAct - timeStart; 
			float lineardt = deltaTime / animLength; 
			float deltaAngle = angle * lineardt;
			
			AnimatePartRotation(go, deltaAngle+defaultAngle);
		}
		else if(timeAct >= timeStart + animLength)
		{
			// After the animation ends this stays at defaultAngle+angle, like AnimatePosition,
			// which stays at the destination.
			AnimatePartRotation(go, defaultAngle+angle);
		}
	}

    
    /// <summary>
    /// Animates the position of the object using a lineral animation from it's default angle the the destination angle
    /// 
    /// The object stays in the destination position in the specifed time and animates back to it's default angle using another line with different duration time
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultAngle">Default angle</param>
    /// <param name="angle">Destination angle</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="animForwardLength">Forward angle duration</param>
    /// <param name="animBackLength">Back angle duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimateRotation(GameObject go, float defaultAngle, float angle, float timeStart, float animLength, float animForwardLength, float animBackLength, float timeAct)
	{
		// Same forward, hold, return and reset timeline as the two-leg AnimatePosition, applied to
		// the value passed to AnimatePartRotation.
		if(timeAct >= timeStart)
		{
			if(timeAct <= timeStart + animForwardLength)
			{
				float deltaTime = timeAct - timeStart; 
				float lineardt = deltaTime / animForwardLength; 
				float deltaAngle = angle * lineardt;
				
				AnimatePartRotation(go, deltaAngle+defaultAngle);
			}
			else if(timeAct >= timeStart + animLength - animBackLength && timeAct < timeStart + animLength)
			{
				float deltaTime = timeAct - (timeStart + animLength - animBackLength);
				float lineardt = deltaTime / animBackLength;
				float deltaAngle = angle * lineardt;
				
				AnimatePartRotation(go, defaultAngle+angle-deltaAngle);
			}
			else if(timeAct >= timeStart + animLength)
			{
				AnimatePartRotation(go, defaultAngle);
			}
		}
	}

    /// <summary>
    /// Animates the scale of the object using a lineral animation from it's default scale the the destination scale
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultScale">Default scale</param>
    /// <param name="scale">Destination scale</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimateScale(GameObject go, float defaultScale, float scale, float timeStart, float animLength, float timeAct)
	{
		// Uniform scale is handled by passing the same target for both axes.
		AnimateScale(go, defaultScale, scale, scale, timeStart, animLength, timeAct);
	}

    /// <summary>
    /// Animates the scale of the object using a lineral animation from it's default scale the the destination scale
    /// 
    /// Both the X axis and the Y axis are using different scale factors
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultScale">Default scale</param>
    /// <param name="scalex">Destination scale on the X axis</param>
    /// <param name="scaley">Destination scale on the Y axis</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimateScale(GameObject go, float defaultScale, float scalex, float scaley, float timeStart, float animLength, float timeAct)
	{
		// Both branches treat scalex and scaley as amounts added to defaultScale.
		if(timeAct >= timeStart && timeAct < timeStart + animLength)
		{
			float deltaTime = timeAct - timeStart; 
			float lineardt = deltaTime / animLength; 
			float deltaScalex = scalex * lineardt;
			float deltaScaley = scaley * lineardt;
			
			AnimatePartScale(go, deltaScalex+defaultScale, deltaScaley+defaultScale);
		}
		else if(timeAct >= timeStart + animLength)
		{
			// Writes defaultScale plus the scale arguments.
			AnimatePartScale(go, defaultScale+scalex, defaultScale+scaley);
		}

	}

    /// <summary>
    /// Animates the scale of the object using a lineral animation from it's default scale the the destination scale
    /// 
    /// The object stays in the destination scale in the specifed time and animates back to it's default scale using another line with different duration time
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultScale">Default scale</param>
    /// <param name="scale">Destination scale</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="animForwardLength">Forward scale duration</param>
    /// <param name="animBackLength">Back scale duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimateScale(GameObject go, float defaultScale, float scale, float timeStart, float animLength, float animForwardLength, float animBackLength, float timeAct)
	{
		AnimateScale (go, defaultScale, scale, scale, timeStart, animLength, animForwardLength, animBackLength, timeAct);
	}

    /// <summary>
    /// Animates the scale of the object using a lineral animation from it's default scale the the destination scale
    /// 
    /// The object stays in the destination scale in the specifed time and animates back to it's default scale using another line with different duration time
    /// 
    /// Both the X axis and the Y axis are using different scale factors
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="defaultScale">Default scale</param>
    /// <param name="scalex">Destination scale on the X axis</param>
    /// <param name="scaley">Destination scale on the Y axis</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="animForwardLength">Forward scale duration</param>
    /// <param name="animBackLength">Back scale duration</param>
    /// <param name="timeAct">Current time</param>
	public void AnimateScale(GameObject go, float defaultScale, float scalex, float scaley, float timeStart, float animLength, float animForwardLength, float animBackLength, float timeAct)
	{
		// The float default becomes a uniform Vector3; only its X and Y components are used later.
		AnimateScale(go, new Vector3(defaultScale, defaultScale, defaultScale), scalex, scaley, timeStart, animLength, animForwardLength, animBackLength, timeAct);

	}

	public void AnimateScale(GameObject go, Vector3 defaultScale, float scale, float timeStart, float animLength, float animForwardLength, float animBackLength, float timeAct)
	{
		AnimateScale(go, defaultScale, scale, scale, timeStart, animLength, animForwardLength, animBackLength, timeAct);
	}

	/// <summary>
	/// Same forward, hold, return and reset timeline as the two-leg AnimatePosition. Here scalex
	/// and scaley are amounts added to defaultScale, and the end state restores defaultScale.
	/// </summary>
	public void AnimateScale(GameObject go, Vector3 defaultScale, float scalex, float scaley, float timeStart, float animLength, float animForwardLength, float animBackLength, float timeAct)
	{
		if(timeAct >= timeStart)
		{
			if(timeAct <= timeStart + animForwardLength)
			{
				float deltaTime = timeAct - timeStart; 
				float lineardt = deltaTime / animForwardLength; 
				float deltaScalex = scalex * lineardt;
				float deltaScaley = scaley * lineardt;
				
				AnimatePartScale(go, deltaScalex + defaultScale.x, deltaScaley + defaultScale.y);
			}
			else if(timeAct >= timeStart + animLength - animBackLength && timeAct < timeStart + animLength)
			{
				float deltaTime = timeAct - (timeStart + animLength - animBackLength);
				float lineardt = deltaTime / animBackLength;
				float deltaScalex = scalex * lineardt;
				float deltaScaley = scaley * lineardt;
				
				// lineardt can't exceed 1 inside this branch, because time stays below
				// start+length.
				if(lineardt <= 1)
				{
					AnimatePartScale(go, defaultScale.x+scalex-deltaScalex, defaultScale.y+scaley-deltaScaley);
				}
			}
			else if(timeAct >= timeStart + animLength)
			{
				AnimatePartScale(go, defaultScale.x, defaultScale.y);
			}
		}
	}

	
    /// <summary>
    /// Modifies the GameObject localPosition (used internally during animation)
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="position">Position</param>
	public void AnimatePartPosition(GameObject go, Vector2 position)
	{
		// Only X and Y are replaced; Z is kept so sprite depth ordering is not changed.
		go.transform.localPosition = new Vector3(position.x, position.y, go.transform.localPosition.z);
	}

    /// <summary>
    /// Modifies the GameObject localRotation (used internally during animation)
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="angle">Angle</param>
	public void AnimatePartRotation(GameObject go, float angle)
	{
		// The angle is the quaternion's Z component, as callers read it back from localRotation.z;
		// W is set so the rotation stays a unit quaternion.
		Quaternion rotation = go.transform.localRotation;
		go.transform.localRotation = new Quaternion(rotation.x, rotation.y, angle, Mathf.Sqrt(1 - rotation.x * rotation.x - rotation.y * rotation.y - angle * angle));
	}

    /// <summary>
    /// Modifies the GameObject localScale (used internally during animation)
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="scale">Scale</param>
	public void AnimatePartScale(GameObject go, float scale)
	{
		go.transform.localScale = new Vector3(scale, scale, go.transform.localScale.z);
	}

    /// <summary>
    /// Modifies the GameObject localScale (used internally during animation)
    /// </summary>
    /// <param name="go">Object</param>
    /// <param name="scalex">Scale on the X axis</param>
    /// <param name="scaley">Scale on the Y axis</param>
	public void AnimatePartScale(GameObject go, float scalex, float scaley)
	{
		go.transform.localScale = new Vector3(scalex, scaley, go.transform.localScale.z);
	}
    
    /// <summary>
    /// Animates the opacity of the object using a lineral animation from it's default opacity the the destination opacity
    /// 
    /// The object stays in the destination opacity in the specifed time
    /// </summary>
    /// <param name="defFade">Default opacity</param>
    /// <param name="fade">Destination opacity</param>
    /// <param name="timeStart">Animation start time</param>
    /// <param name="animLength">Animation duration</param>
    /// <param name="timeAct">Current time</param>
	public Color AnimateFade(float defFade, float fade, float timeStart, float animLength, float timeAct)
	{ 
		// Returns a colour rather than applying it, so the caller decides where it goes. The
		// opacity decreases from defFade by up to fade, so fade is the amount removed and not the
		// target value.
		if(timeAct >= timeStart && timeAct < timeStart + animLength)
		{
			float deltaTime = timeAct - timeStart; 
			float lineardt = deltaTime / animLength; 
			float deltaFade = fade * lineardt;
		
			return Fade(defFade-deltaFade);
		}
		else if(timeAct >= timeStart + animLength)
		{
			// After the animation ends the opacity stays at defFade-fade. For example, 1 and 0.4
			// end at an alpha of 0.6.
			return Fade(defFade-fade);
		}
		else
		{
			return Fade(defFade);
		}
	}
	
    /// <summary>
    /// Fades an object
    /// </summary>
    /// <param name="alpha">Opacity</param>
	public Color Fade(float alpha)
	{
		// RGB is white, so used as a tint it changes only the opacity.
		Color col = new Color();
		col.r = 1f;
		col.g = 1f;
		col.b = 1f;
		col.a = alpha;

		return col;
	}

}
