using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnimationData : ScriptableObject
{
	public const float RefWidth = 750f;
	public const float RefHeight = 500f;
	

	[System.Serializable]
	public class Layer
	{
		// Tooltip: Unique ID to use to access this layer at run-time
		public string id;

		// Tooltip: Key frames define position, rotation, scale and tint of the layer at a given time
		public List<KeyFrame> keyFrames;

		// Tooltip: If the layer has image, this is the image used
		public Texture2D image;

		// Tooltip: Image is drawn within this rectangle
		public Rect bounds;

		// Tooltip: If the layer has text, it's formatting is stored here
		public TextFormating text;

		// Tooltip: Name of the container layer
		public string containerLayerName;

		// Tooltip: Snapping behavior when out of the original aspect: the image can still be anchored relative to an edge, center or it can just stay at the original resolution.
		public int  snapX = 0;
		public int  snapY = 0;

		// Tooltip: If the layer is a button, set up audio clips for when mouse is in rollOver or mouse clicked
		public AudioClip onRollOver;
		public AudioClip onClick;

		// Tooltip: Whether mouse click & rollover will be checked on this layer
		public bool isButton;

		// Tooltip: Set this to true if the text of this layer will be localized
		public bool isReadableText;

		// Tooltip: Is the mouse over this layer?
		[System.NonSerialized]
		public bool isUnderMouse;

		// Tooltip: The layer is drawn only when enabled
		[System.NonSerialized]
		public bool enabled;

		// Tooltip: User controlled flag
		[System.NonSerialized]
		public bool selected;

		// Tooltip: Instead of showing the layer at "current" time, set "time" variable to show it at the given time
		[System.NonSerialized]
		public float? time;

		// Tooltip: Button whose hover state highlights the text of this layer
		[System.NonSerialized]
		public Layer buttonParent;

		// Tooltip: Tint modulation - multiplied with the keyframe defined tint
		[System.NonSerialized]
		public Color tintMod = Color.white;

		// Tooltip: Unlike "tintMod" (tint modulation) - this instead adds to the color
		[System.NonSerialized]
		public Color tintAdd = Color.black;

		// Tooltip: Recalculate the layer every update even if its time didn't change
		[System.NonSerialized]
		public bool forceRefresh = false;


		internal float currTime;
		internal bool shouldDraw;
		internal bool hasRotation;
		internal bool hasSkew;
		internal Matrix4x4 matrix;
		internal Color tint;
		internal Rect imageBounds;
		internal Rect textBounds;


		// Tooltip: True when the layer has no key frames
		public bool IsEmpty { get { return keyFrames.Count == 0; } }

		// Tooltip: Is there any text?
		public bool HasText { get { return text != null && text.defaultText != null && text.defaultText.Length > 0; } }

		// Tooltip: The text of an input layer, empty otherwise
		public string InputText
		{
			get { return text.isInput ? text.defaultText : ""; }
		}

		// Tooltip: If there's no rotation or skew - then bounds can be premultiplied with the matrix
		public bool IsPremultiplied { get { return !hasRotation && !hasSkew; } }

		// Tooltip: First key frame of the layer
		public KeyFrame FirstKeyFrame { get { return keyFrames[0]; } }

		// Tooltip: Last key frame of the layer
		public KeyFrame LastKeyFrame { get { return keyFrames[keyFrames.Count - 1]; } }

		// Tooltip: Returns the rendering tint of this layer, which is a combination of it's tint modulation times the keyframe defined tint
		public Color Tint
		{
			get
			{
				return new Color(tintMod.r * tint.r + tintAdd.r,
								  tintMod.g * tint.g + tintAdd.g,
								  tintMod.b * tint.b + tintAdd.b,
								  tintMod.a * tint.a + tintAdd.a);
			}
		}

		// Tooltip: Returns the center point of the image bounds
		public Vector3 ImageCenter
		{
			get { return new Vector3(imageBounds.x + imageBounds.width / 2, imageBounds.y + imageBounds.height / 2, 0); }
		}
		
		// Tooltip: Shows the localized string for the given key
		public void ShowLocalizedText(string s)
		{
			if (LocalizationMgr.Inst && LocalizationMgr.Inst.HasEntry(s))
				text.defaultText = LocalizationMgr.Inst[s];
			else
				if (Application.isEditor)
					text.defaultText = "(" + s + ")";
				else
					text.defaultText = " "; // #hack - unity would atleast pick atleast one char for text rect
		}

		// Tooltip: Clear text - uses a space instead of an empty string
		public void ClearText()
		{
			text.defaultText = " ";
		}

		// Tooltip: Shows the given text as it is
		public void ShowText(string s)
		{
			text.defaultText = s;
		}

		// Tooltip: Sets point filtering and compresses the image
		public void ThunkTextureSettings()
		{
			if (image)
			{
				image.filterMode = FilterMode.Point;
				image.Compress(true);
			}
		}

		// Tooltip: Moves the layer to keep its anchor when the screen differs from the reference resolution: 0 centers, positive anchors right/bottom, negative keeps the original position
		public void ApplySnapping()
		{
			if (snapX == 0)
				matrix.m03 += 0.5f * (Screen.width - AnimationData.RefWidth);
			else
				if (snapX > 0)
					matrix.m03 += Screen.width - AnimationData.RefWidth;

			if (snapY == 0)
				matrix.m13 += 0.5f * (Screen.height - AnimationData.RefHeight);
			else
				if (snapY > 0)
					matrix.m13 += Screen.height - AnimationData.RefHeight;
		}

		// Tooltip: Transforms a rectangle given in local coordinates with the layer matrix
		public void PremultiplyRect(ref Rect rect)
		{
			var v = new Vector3(rect.xMin, rect.yMin);
			var u = new Vector3(rect.xMax, rect.yMax);
			v = matrix.MultiplyPoint3x4(v);
			u = matrix.MultiplyPoint3x4(u);

			rect.xMin = v.x;
			rect.xMax = u.x;
			rect.yMin = v.y;
			rect.yMax = u.y;
		}

		// Tooltip: Moves the layer time towards targetTime at the given speed
		public void StepTimeTowards(float targetTime, float highlightSpeed)
		{
			if (time == null) 
				time = 0;

			if (time > targetTime)
				time = Mathf.Max(time.Value - Time.deltaTime * highlightSpeed, targetTime);
			else 
				if (time < targetTime)
					time = Mathf.Min(time.Value + Time.deltaTime * highlightSpeed, targetTime);
		}

		// Call this function to change the image texture at run-time
		public void SetImage(Texture2D image)
		{
			this.image = image;
		}
	}

	[System.Serializable]
	public class KeyFrame
	{
		internal bool hasRotation;
		internal bool hasSkew;

		// Tooltip: X location
		public float x;
		// Tooltip: Y location
		public float y;
		// Tooltip: X scale
		public float scaleX = 1f;
		// Tooltip: Y scale
		public float scaleY = 1f;
		// Tooltip: Skew X angle
		public float skewXDegrees;
		// Tooltip: Skew Y angle
		public float skewYDegrees;
		// Tooltip: Rotation angle
		public float degrees;
		// Tooltip: Tint color
		public Color tint = Color.white;
		// Tooltip: Time of the key frame
		public float time;
		// Tooltip: Easing curve
		public float easing;
		// Tooltip: Delay after a button click
		public float buttonClickDelay = 0.6f;
		

		Vector3 mPosition;
		Vector3 mScale;
		Quaternion mRotation;
		Vector3 mSkew;

		// Tooltip: Computes position, scale, rotation and skew from the public values
		public void Prepare()
		{
			mPosition = new Vector3(x, y, 0);
			mScale = new Vector3(scaleX, scaleY, 1);
			mRotation = Quaternion.Euler(0, 0, degrees);
			mSkew = new Vector3(skewXDegrees, skewYDegrees, 0);
			hasRotation = degrees != 0;
			hasSkew = skewXDegrees != 0 || skewYDegrees != 0;
		}

		// Tooltip: Calculates the matrix of this key frame
		public bool GetMatrix(ref Matrix4x4 result)
		{
			// ignore invalid matrix -- that way they don't clutter animation system
			if (mScale.sqrMagnitude < 1.01f)
				return false;

			if (hasRotation)
				result.SetTRS(mPosition, mRotation, mScale);
			else
			{
				result.SetColumn(0, new Vector4(mScale.x, 0, 0));
				result.SetColumn(1, new Vector4(0, mScale.y, 0, 0));
				result.SetColumn(2, new Vector4(0, 0, mScale.z, 0));
				result.SetColumn(3, new Vector4(mPosition.x, mPosition.y, mPosition.z, 1));
			}

			if (hasSkew)
			{// following the row-convention - the values need to be sent with x,y reversed in our cases
				var mat = Matrix4x4.identity;
				mat.m01 = -Mathf.Tan(mSkew.x * Mathf.Deg2Rad);
				mat.m10 = Mathf.Tan(mSkew.y * Mathf.Deg2Rad);
				result = result * mat;
			}

			return true;
		}

		// Tooltip: Interpolates the matrix between two key frames
		public static bool Lerp(KeyFrame prev, KeyFrame next, float u, ref Matrix4x4 result, 
		                        ref bool hasRotation, ref bool hasSkew)
		{
			var scale = Vector3.Lerp(prev.mScale, next.mScale, u);

			// ignore invalid matrix -- that way they don't clutter animation system
			if (scale.sqrMagnitude < 1.01f)
				return false;

			var position = Vector3.Lerp(prev.mPosition, next.mPosition, u);
			hasRotation = prev.hasRotation || next.hasRotation;
			hasSkew     = prev.hasSkew     || next.hasSkew    ;

			if (hasRotation)
				result.SetTRS(position, Quaternion.Lerp(prev.mRotation, next.mRotation, u), scale);
			else
			{
				result.SetColumn(0, new Vector4(scale.x, 0, 0));
				result.SetColumn(1, new Vector4(0, scale.y, 0, 0));
				result.SetColumn(2, new Vector4(0, 0, scale.z, 0));
				result.SetColumn(3, new Vector4(position.x, position.y, position.z, 1));
			}

			if (hasSkew)
			{// following the row-convention - the values need to be sent with x,y reversed in our cases
				var skew = Vector3.Lerp(prev.mSkew, next.mSkew, u);
				var mat = Matrix4x4.identity;
				mat.m01 = -Mathf.Tan(skew.x * Mathf.Deg2Rad);
				mat.m10 = Mathf.Tan(skew.y * Mathf.Deg2Rad);
				result = result * mat;
			}

			return true;
		}
	}

	// Tooltip: Formatting of the text of a layer

	[System.Serializable]
	public class TextFormating
	{
		// Tooltip: Color of the text
		public Color color;

		// Tooltip: Font for this text
		public Font font;

		// Tooltip: Size of the font
		public int fontSize;

		// Tooltip: Text area's bounds
		public Rect bounds;

		// Tooltip: Default text goes here
		public string defaultText;

		// Tooltip: Alignment: left, right, center only - anything else selects left
		public string alignment;

		// Tooltip: Flag to switch between locked text vs editing text
		public bool isInput;

		// Tooltip: Maximum number of characters of input text
		public int maxChars = 25;

		// Style used to draw the text
		internal GUIStyle style;
		
		// Builds the style from the formatting
		public void Initialize()
		{
			style = new GUIStyle();

			var tempColor = this.color;
			style.normal.textColor = tempColor;
			style.onNormal.textColor = tempColor;
			style.font = font;
			style.wordWrap = true;

			switch (alignment)
			{
			case "left":
				style.alignment = TextAnchor.UpperLeft;
				break;
			case "right":
				style.alignment = TextAnchor.UpperRight;
				break;
			case "center":
				style.alignment = TextAnchor.UpperCenter;
				break;
			default:
				style.alignment = TextAnchor.UpperLeft;
				break;
			}
		}
	}


	// Tooltip: Total length of the animation
	private float mLength;
	// Tooltip: Screen size at the last update
	private int mWidth;
	private int mHeight;

	// Tooltip: Button hover color
	public Color buttonHoverColor = Color.grey;
	// Tooltip: Text hover color
	public Color textHoverColor = Color.white;
	

	// Tooltip: Returns total length of the animation
	public float Length { get { return mLength; } }

	// Tooltip: Prepares the key frames, the text styles and the layers when the asset is enabled
	void OnEnable()
	{
		foreach (var layer in layers)
		{
			foreach (var keyFrame in layer.keyFrames)
			{
				keyFrame.Prepare();
				mLength = Mathf.Max(mLength, keyFrame.time);
			}
			layer.text.Initialize();
			layer.enabled = true;
		}
	}

	// Tooltip: Returns the layer with the given id, or null
	public Layer FindLayer(string id)
	{
		foreach (var layer in layers)
			if (layer.id == id)
				return layer;
		return null;
	}


	// Tooltip: Updates the layers for the given time and returns the button layer under the mouse, if any
	public Layer DoUpdate(float t)
	{
		Layer hoveredLayer = null;

		// GUI space is flipped - so we need to do local flip too
		var p = UnityEngine.Input.mousePosition;
		p.y = Screen.height - p.y;

		bool resetPristine = false;
		if (mWidth != Screen.width || mHeight != Screen.height)
		{
			mWidth  = Screen.width;
			mHeight = Screen.height;
			resetPristine = true;
		}

		for (var i = 0; i < layers.Count; ++i)
		{
			var layer = layers[i];

			// if user provided time for the rendering to occur
			var currentTime = t;
			if (layer.time != null) currentTime = (float)layer.time;

			// any change in time needs the layer redrawn for things to be consistent
			if (!layer.forceRefresh && !layer.isButton && layer.currTime == currentTime && !resetPristine)
				continue;
			layer.currTime = currentTime;
			layer.shouldDraw = true;

			if (layer.IsEmpty || !(layer.FirstKeyFrame.time <= currentTime) || layer.LastKeyFrame.time < currentTime)
				layer.shouldDraw = false;
			else
				{
					// #kf1 - simple layers
					if (layer.keyFrames.Count == 1)
					{
						if (layer.FirstKeyFrame.GetMatrix(ref layer.matrix))
						{
							layer.tint = layer.FirstKeyFrame.tint;

							layer.hasRotation = layer.FirstKeyFrame.hasRotation;
							layer.hasSkew = layer.FirstKeyFrame.hasSkew;
						}
						else
							layer.shouldDraw = false;
					}
					else
					{   
						var i0 = 0;
						// #kf+
						while (layer.keyFrames[i0 + 1].time < currentTime) ++i0;

						var prev = layer.keyFrames[i0];
						var next = layer.keyFrames[i0 + 1];

						var u = (currentTime - prev.time) / (next.time - prev.time);
						if (KeyFrame.Lerp(prev, next, u, ref layer.matrix, ref layer.hasRotation, ref layer.hasSkew))
							layer.tint = Color.Lerp(prev.tint, next.tint, u);
						else
							layer.shouldDraw = false;
					}


					if (layer.shouldDraw)
					{
						layer.ApplySnapping();

						// if there's no rotation or skew then the image bound (or text bound) 
						// can be premultiplied with the matrix
						layer.imageBounds = layer.bounds;
						layer.textBounds = layer.text.bounds;
						var mp = p;


						if (layer.IsPremultiplied)
						{
							layer.PremultiplyRect(ref layer.imageBounds);
							if (layer.text.isInput || layer.HasText)
								layer.PremultiplyRect(ref layer.textBounds);
						}
						else
							// if there is rotation or skew then the matrix needs to
							// be inverted and the mouse position needs to be premultiplied
							if (layer.isButton)
								mp = layer.matrix.inverse.MultiplyPoint3x4(mp);

						layer.isUnderMouse = layer.isButton && layer.imageBounds.Contains(mp);

						if (layer.isUnderMouse)
							hoveredLayer = layer;
					}
				}
		}

		return hoveredLayer;
	}


	// Tooltip: Draws the layers and returns the clicked button layer, if any
	public Layer DoGUI()
	{
		Layer clickedLayer = null;

		var matrixChanged = false;

		for (var i = 0; i < layers.Count; ++i)
		{
			var layer = layers[i];

			if (!layer.shouldDraw)      
				continue;

			if (layer.enabled == false)
				continue;

			if (layer.image != null)
			{
				if (!layer.IsPremultiplied)
				{
					GUI.matrix = layer.matrix;
					matrixChanged = true;
				}
				else
					if (matrixChanged)
					{
						GUI.matrix = Matrix4x4.identity;
						matrixChanged = false;
					}


				if (layer.isUnderMouse)
				{
					// button hover
					var presentColor = buttonHoverColor;
					presentColor.a = layer.Tint.a;
					GUI.color = presentColor;
					if (GUI.Button(layer.imageBounds,
										layer.image, ""))
						clickedLayer = layer;
				}
				else
				{
					GUI.color = layer.Tint;
					GUI.DrawTexture(layer.imageBounds,
									layer.image);
				}
			}

			if (layer.text.isInput || layer.HasText)
			{
				if (layer.buttonParent != null && layer.buttonParent.isUnderMouse)
				{
					var presentColor = textHoverColor;
					presentColor.a = layer.Tint.a;
					GUI.color = presentColor;
				}
				else
					GUI.color = layer.Tint;

				if (layer.text.isInput)
				{
					GUI.SetNextControlName(layer.id);
					layer.text.defaultText = GUI.TextArea(layer.textBounds, 
					                                      layer.text.defaultText, 
					                                      layer.text.maxChars, 
					                                      layer.text.style);
					GUI.FocusControl(layer.id);
				}
				else
					GUI.Label(layer.textBounds,
					          layer.text.defaultText, 
					          layer.text.style);
			}
		}

		return clickedLayer;
	}

	// Tooltip: Layers of the animation
	public List<Layer> layers;
}
