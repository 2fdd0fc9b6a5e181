/*
 * Each frame, switches the attached Image between the connected and disconnected sprites according
 * to GS.Available. While connected, the icon is visible only if AlwaysShow is set; while
 * disconnected, it is always visible.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;

public class ConnectionIcon : MonoBehaviour {
	#region Connection sprites
	public Sprite ConnectedIcon;
	public Sprite DisconnectedIcon;
	#endregion

	#region Auxiliar vars
	private Image icon;
	public bool AlwaysShow = true;
	#endregion

	private void Start (){
		icon = GetComponent<Image> ();
	}

	// Update is called once per frame
	private void Update () {
		if(GS.Available){
			icon.enabled = AlwaysShow;
			icon.sprite = ConnectedIcon;
		}else{
			icon.enabled = true;
			icon.sprite = DisconnectedIcon;
		}
	}
}
