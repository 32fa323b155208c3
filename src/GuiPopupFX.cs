using UnityEngine;

public class GuiPopupFX : MonoBehaviour 
{
	// Tooltip: Location of the popup
	public Vector3 location;
	// Tooltip: Text to show in the popup
	public string text;
	// Tooltip: Style for showing the popup
	public GUIStyle style;
	// Tooltip: Horizontal scroll speed
	public float horizontalScrollSpeed;
	// Tooltip: Verticle scroll speed
	public float verticalScrollSpeed;
	// Tooltip: Fading speed - once faded out the popup is deleted from the scene
	public float fadingSpeed;

	
	GUIStyle guiStyle;
	Color playerColor;
	public float alpha = 1;
	float prevTime;


	void OnEnable()
	{
		guiStyle = new GUIStyle(style);
		playerColor = CustomizationMgr.Inst.GlowColor;
		guiStyle.onNormal.textColor = playerColor;
		guiStyle.normal.textColor = playerColor;

		prevTime = Time.realtimeSinceStartup;
	}

	// Tooltip: Maps a screen position to GUI space
	public void LocationFromObject(Vector3 location)
	{
		this.location.x = location.x;
		this.location.y = Screen.height - location.y;
		this.location.z = 0;
	}

	// Tooltip: If the popup is from UI - just copy the location
	public void LocationFromUI(Vector3 location)
	{
		this.location.x = location.x;
		this.location.y = location.y;
		this.location.z = 0;
	}

	void OnGUI()
	{
		GUI.depth = -20; // above all stuff 
		Rect bounds = new Rect(location.x - 100, location.y - 25, 200, 50);
		GUI.Label(bounds, text, guiStyle);
	}

	void Update()
	{
		var dt = Time.realtimeSinceStartup - prevTime;
		location.x += dt * horizontalScrollSpeed;
		location.y += dt * verticalScrollSpeed;


		// change alpha to fade out - once completely faded delete from the scene
		var color = playerColor;
			color.a = alpha;

		guiStyle.onNormal.textColor = color;
		guiStyle.normal.textColor = color;
		alpha -= dt * fadingSpeed;

		if (color.a <= 0.0f)
			Destroy(gameObject);


		prevTime += dt;
	}
}
