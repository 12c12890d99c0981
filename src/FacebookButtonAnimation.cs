/*
 * Color transform for friend rows. After each base color step, it switches the avatar frame of
 * friends invited at some time and within the last 24 hours to "avframe" when pressed or
 * "avframe_off" otherwise.
 */
using UnityEngine;

public class FacebookButtonAnimation : ST.ToolkitColorTransform {	

	private bool press;

	public FacebookButtonAnimation(Color target, float time, bool useParent, bool press) : base(target, time, useParent){
		this.press = press;
	}

	protected override bool DoTransform(GameObject obj, float dt){		
		bool ret =  base.DoTransform(obj, dt);

		FacebookElement elem = obj.GetComponent<FacebookElement>();

		// Other friends keep the frame that FacebookElement.UpdateAvatar chose.
		if(elem.Player.WasInvitedAnyTime && elem.Player.WasInvitedLast24Hours)
		{
			if(press)
			{	elem.AvatarFrame.spriteId = elem.AvatarFrame.GetSpriteIdByName("avframe");
			} else {
				elem.AvatarFrame.spriteId = elem.AvatarFrame.GetSpriteIdByName("avframe_off");
			}
		}


		return ret;
	}
}
