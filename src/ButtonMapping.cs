using UnityEngine;

#region Basic Mapping
/// <summary>
/// Basic button mapping. Decides which inputs will happen when you press a key.
/// </summary>
[System.Serializable]
public class ButtonMapping
{
	/// <summary>
	/// ButtonHandler checks RefName with a substring test, so names containing "keyboard" bring up
	/// the keyboard help popup.
	/// </summary>
	public string RefName;

	/// <summary>
	/// The controller group whose inputs this mapping reads when it is the main controller.
	/// </summary>
	public InputManager.ButtonMapType Type;
	
	[Space]
	public InputManager.InputType KeyboardInputType;
	public KeyCode[] KeyboardKeyName;
	public string[] KeyboardAxisName;

	[Space]
	public InputManager.InputType XboxInputType;
	public KeyCode[] XboxKeyName;
	public string[] XboxAxisName;

	[Space]
	public InputManager.InputType SonyInputType;
	public KeyCode[] SonyKeyName;
	public string[] SonyAxisName;
	
	[Space]
	public InputManager.InputType Sony_DS3InputType;
	public KeyCode[] Sony_DS3KeyName;
	public string[] Sony_DS3AxisName;
	
	[Space]
	public InputManager.InputType AmazonInputType;
	public KeyCode[] AmazonKeyName;
	public string[] AmazonAxisName;
	
	[Space]
	public InputManager.InputType DefaultInputType;
	public KeyCode[] DefaultKeyName;
	public string[] DefaultAxisName;
}
#endregion
