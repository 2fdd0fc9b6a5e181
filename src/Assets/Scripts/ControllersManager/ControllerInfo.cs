/// <summary>
/// Tracks one joystick slot from Unity's list of joystick names. Update is called repeatedly and
/// scans the names: it adopts the first non-empty name while none is held, and clears the held slot
/// when that slot's name turns empty. Each change sends a connect or disconnect event and logs the
/// state. Is matches the held name case-insensitively, and ToString only logs and returns an empty
/// string.
/// </summary>
public class ControllerInfo
{
	#region Properties
	public int Number { get; private set; }
	public string Name { get; private set; }
	public bool IsConnected { get { return this.Number > -1 && string.IsNullOrEmpty (this.Name) == false; } }
	#endregion

	#region Constants
	public static readonly string CONTROLLER_XBOX_ONE = "Xbox One";
	public static readonly string CONTROLLER_XBOX_360 = "Xbox 360";
	public static readonly int DEFAULT_CONTROLLER_INDEX = 0;
	#endregion

	#region Functions
	public ControllerInfo ()
	{
		this.Number = -1;
		this.Name = null;
	}
	
	public void Update ()
	{
		// While a name is held, later non-empty slots are ignored, so only one controller is ever
		// tracked.
		for (int i = 0, length = UnityEngine.Input.GetJoystickNames ().Length; i < length; ++ i) 
		{
			if (string.IsNullOrEmpty (UnityEngine.Input.GetJoystickNames () [i]) == false) 
			{
				if(this.Name == null)
				{
					//Connected
					this.Number = i;
					this.Name = UnityEngine.Input.GetJoystickNames () [this.Number];
					SBJB2TEEventsManager.Send(GameEvent.ControllerConnected);
					ToString();
				}
			} 
			else 
			{
				// A disconnect is only seen when the held index's own entry becomes empty; other
				// empty slots are passed over.
				if(this.Name != null && this.Number == i)
				{
					//Disconnected
					this.Number = -1;
					this.Name = null;
					SBJB2TEEventsManager.Send(GameEvent.ControllerDisconnected);
					ToString();
				}
			}
		}
	}

	/// <summary>
	/// Matches by containment, so "Xbox One" matches any name that includes it; a null argument
	/// throws on ToLower.
	/// </summary>
	public bool Is (string _controllerName)
	{
		if (this.Name == null)
		{
			return false;
		}
		
		string currentControllerName = this.Name.ToLower();
		string controllerNameFromParam = _controllerName.ToLower();
		return currentControllerName.Contains (controllerNameFromParam);
	}

	public override string ToString ()
	{
		string str = string.Empty;
		if (this.Number >= 0)
		{
			UnityEngine.Debug.Log(this.Name+" connected with number "+this.Number);
		}
		else
		{
			UnityEngine.Debug.Log("Controller not connected");
		}
		return str;
	}
	#endregion
}
