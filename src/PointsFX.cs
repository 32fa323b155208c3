/*
 * Keeps a static handle to the enabled instance. ShowPopup clones the popup prefab, sets its text
 * to the points, and places it in flipped-y object coordinates or unchanged UI coordinates.
 */
using UnityEngine;

public class PointsFX : MonoBehaviour 
{
	// Tooltip: Prefab of the popup to show
	public GuiPopupFX guiPopup;

	static PointsFX cInst;
	GuiPopupFX mGuiPopup;


	void OnEnable()
	{
		cInst = this;
	}

	void OnDisable()
	{
		cInst = null;
	}

	// Use this for initialization
	void Start()
	{
	}
	
	public void ShowPopup(Vector3 location, float points, bool fromObject)
	{
		mGuiPopup = Instantiate(guiPopup) as GuiPopupFX;
		mGuiPopup.text = System.Convert.ToString(points);
		if (fromObject)
			mGuiPopup.LocationFromObject(location);
		else
			mGuiPopup.LocationFromUI(location);
	}

	public static PointsFX Inst 
	{
		get { return cInst; }
	}
}
