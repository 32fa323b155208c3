using UnityEngine;

public class ScrollingTextureFX: MonoBehaviour
{
	// Updates texture offset from a given rate
	public enum Type
	{
		Loop,
	}
	
	public Type type;
	public Material material;
	public Vector2 offset;
	public string textureName = "_MainTex";
	public float duration = 1.0f;
	
	Vector2 mBaseOffset;
	public float mParam;
	
	void OnEnable()
	{
		mBaseOffset = material.GetTextureOffset(textureName);
	}
	
	// Update is called once per frame
	void Update()
	{
		// just support looping
		mParam = (mParam + Time.deltaTime / duration) % 1.0f;
		material.SetTextureOffset(textureName, mBaseOffset + mParam*(offset - mBaseOffset));
	}
	
	void OnDisable()
	{
		material.SetTextureOffset(textureName, mBaseOffset);
	}
}
