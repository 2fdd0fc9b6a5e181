using UnityEngine;
using UnityEngine.UI;

public class PS4MoviePlayer : MonoBehaviour
{
	public RawImage PS4RawImage;	//comment this line if you don't want to display anything in a RawImage
	public string PS4MoviePath;		//Check path!


	private float m_fTimePlaying;


	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Unity sends this only to scripts on a Camera, before rendering.
	/// </summary>
	void OnPreRender()
	{	
	}


}
