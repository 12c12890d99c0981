/*
 * Unity test component that, on each frame where the space key is released, builds a TankPlayer
 * from a fixed friend record and then discards it.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class ClientServerTest : MonoBehaviour {

	void Start () 
    {
        
	}
	
	void Update () 
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            CreatePlayerInfo();
        }
	}

    private void CreatePlayerInfo()
    {
        SFSAPIFriend data = new SFSAPIFriend("1500", "MyGreatNick", string.Empty);
        TankPlayer player = new TankPlayer(data);
    }
}
