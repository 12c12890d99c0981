/*
 * One row of the friend invite list. Initialize takes a friend and its list position and sets the
 * name, background, invite texts, reward parts, avatar and button transforms from the friend's
 * invite flags. UpdateAvatar can be called again once an avatar has loaded. A friend invited at
 * some time and within the last 24 hours, and not deleted, gets the disabled colors, a faded
 * avatar and the "avframe_off" frame.
 */
using UnityEngine;


public class FacebookElement : MonoBehaviour {

	//Cached gameObject
	public tk2dSprite Background;
	public tk2dTextMesh NameText;
	public tk2dTextMesh InviteToGetText;
	public tk2dTextMesh RewardText;
	public tk2dSprite GoldIcon;
	public tk2dTextMesh InviteText;
	public GameObject Avatar;
	public Texture2D DefaultAvatar;
	public GameObject RewardPart;
	public tk2dSprite AvatarFrame;
	public tk2dAnimatedSprite LoadingAnimation;
	
	private Color DisabledNameTextColor = new Color(56f/255f, 145f/255f, 174f/255f);
	private Color EnabledNameTextColor = new Color(88f/255f, 65f/255f, 30f/255f);
	
	private Color EnabledBackgroundColor = Color.white;
	private Color DisabledBackgroundColor = new Color(179f/255f, 229f/255f, 1f);
	
	
	public TankFacebookFriend Player{ get;  private set; }
	
	public void Start(){
		FitToResolution();
		
	}
	
	public void Initialize(TankFacebookFriend player, int position){
		Debug.Log("FacebookElement, Initialize(): " + (player != null?player.Name:"NULL"));
		Player = player;
		
		// Rows are named by position; for example, position 3 gives "FacebookItem3".
		name = "FacebookItem" + position;
		NameText.text = player.Name;
		
		NameText.color = (player.WasInvitedAnyTime && player.WasInvitedLast24Hours && !player.WasDeleted)?DisabledNameTextColor:EnabledNameTextColor;
		NameText.Commit();
				
		
		// Backgrounds alternate: even positions use bar_B1 and odd ones use bar_B2, so position 3
		// (3 % 2 = 1) gets bar_B2.
		Background.spriteId = (position%2 == 0)?Background.GetSpriteIdByName("bar_B1"):Background.GetSpriteIdByName("bar_B2");		
		Background.color = (player.WasInvitedAnyTime && player.WasInvitedLast24Hours && !player.WasDeleted)?DisabledBackgroundColor:EnabledBackgroundColor;
		
		
		
		// Picks one of three texts: never invited and not deleted, invited in the last 24 hours
		// and not deleted, or every other case, including deleted friends.
		if(!player.WasInvitedAnyTime && !player.WasDeleted)
		{
			InviteToGetText.text = LanguageManager.Instance.Text[167];
		} else if(player.WasInvitedLast24Hours && !player.WasDeleted)
		{
			InviteToGetText.text = LanguageManager.Instance.Text[168];
		} else {
			InviteToGetText.text = LanguageManager.Instance.Text[169];
		}
		
		InviteToGetText.color = (player.WasInvitedAnyTime || player.WasInvitedLast24Hours || player.WasDeleted)?DisabledNameTextColor:new Color(210f/255f, 115f/255f, 3f/255f);
		InviteToGetText.Commit();
				
		// The reward text, gold icon and reward part show only for friends who were never invited
		// and are not deleted.
		RewardText.renderer.enabled = (!player.WasInvitedAnyTime && !player.WasDeleted);
		
		RewardText.text =  "+ " + Balance.CurrentEconomicBalance.GoldForInvite;
		RewardText.Commit();
		
		
		GoldIcon.renderer.enabled = (!player.WasInvitedAnyTime && !player.WasDeleted);
		
		// This is the negation of the disabled condition, so the invite text is hidden only for
		// disabled rows.
		InviteText.renderer.enabled = (!player.WasInvitedAnyTime || !player.WasInvitedLast24Hours || player.WasDeleted);
		
		//Avatar
		
		if(!OfflineMode.IsOffline)
		{
			// The avatar is requested only when online. UpdateAvatar runs either way and keeps the
			// loading animation until the avatar counts as loaded or is set.
			TankFacebookFriend.LoadAvatar(player.FbId);
			
		}
		UpdateAvatar();

		RewardPart.renderer.enabled = (!player.WasInvitedAnyTime && !player.WasDeleted);
		
		// The click and release transforms follow the same disabled condition, choosing "MakeBlue"
		// or "MakeWhite".
		GetComponent<ProcedurallyAnimatedButton>().TransformOnClick = (player.WasInvitedAnyTime && player.WasInvitedLast24Hours && !player.WasDeleted)?"MakeBlue":"MakeWhite";
		GetComponent<ProcedurallyAnimatedButton>().TransformOnRelease = (player.WasInvitedAnyTime && player.WasInvitedLast24Hours && !player.WasDeleted)?"MakeBlue":"MakeWhite";
		
		
	}
	
	public void UpdateAvatar()
	{
		Material faceMaterial = Avatar.renderer.material;
		faceMaterial.mainTexture = (Player.Avatar != null)?Player.Avatar:DefaultAvatar;
		
		if(Player.WasInvitedAnyTime && Player.WasInvitedLast24Hours && !Player.WasDeleted)
		{
			// An alpha of 50/255 fades the avatar for disabled rows.
			faceMaterial.color = new Color(1f,1f,1f, 50f/255f);
			AvatarFrame.spriteId = AvatarFrame.GetSpriteIdByName("avframe_off");
		} else {
			faceMaterial.color = new Color(1f,1f,1f, 1f);
			AvatarFrame.spriteId = AvatarFrame.GetSpriteIdByName("avframe");
		}
		
        if (TankFacebookFriend.WasAvatarLoaded(Player.FbId) || Player.Avatar != null)
        {
            LoadingAnimation.Stop();
            LoadingAnimation.renderer.enabled = false;
			Avatar.renderer.enabled = true;
        }
        else
        {
            LoadingAnimation.Play();
            LoadingAnimation.renderer.enabled = true;
			Avatar.renderer.enabled = false;
        }
		
		
		
		faceMaterial.mainTextureScale = new Vector2(-1, -1);
        faceMaterial.mainTextureOffset = new Vector2(1, 1);
	}
	
	private void FitToResolution() {
		
		PositionHelper.AdjustSizePerserveAspect(gameObject, MainMenuManager.Instance.MenuCamera, Axis.X, 0.8032224f * (ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f)/0.92f), new [] { Axis.X, Axis.Y });
		
		// Runs after the resize, so the touch box matches the new size.
		GetComponent<MenuElement>().GenerateTouchbox();
	}

}
