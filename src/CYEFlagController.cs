using UnityEngine;

//////////////////////////////////////////////
//
// CYEFlagController
//
// A squad flag (the flag over a squad, or the order flag at the end of a dragged path). Pooled
// flags are switched off and on, so the flag keeps itself in the world's AllFlags list while
// enabled.
//
//////////////////////////////////////////////
public class CYEFlagController : MonoBehaviour
{
	// Offset of the flag's visual parts from its position (the order flag bobs with it).
	[HideInInspector]
	public Vector3 LocalPositionOffset = Vector3.zero;

	// The tile the flag stands on.
	[HideInInspector]
	public CYETileController TileUnder;

	// Whether the flag shows a progress bar instead of a plain flag.
	[HideInInspector]
	public bool IsProgressBar = false;

	[HideInInspector]
	public float Opacity = 1f;

	void OnEnable()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllFlags.Contains(this))
			CYEWorldController.Get().AllFlags.Add(this);
	}

	void OnDisable()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllFlags.Remove(this);
	}

	public void SetIsProgressBar(bool isProgressBar)
	{
		IsProgressBar = isProgressBar;
	}

	/// <summary>
	/// Sets the alpha of every sprite and text of the flag; the colours are only rewritten when
	/// the opacity changes, or always with force.
	/// </summary>
	public void SetOpacity(float opacity, bool force)
	{
		if(!force && opacity == Opacity)
			return;

		Opacity = opacity;

		foreach(SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
		{
			Color c = sprite.color;
			c.a = opacity;
			sprite.color = c;
		}

		foreach(TextMesh text in GetComponentsInChildren<TextMesh>())
		{
			Color c = text.color;
			c.a = opacity;
			text.color = c;
		}

		foreach(UnityEngine.UI.Text text in GetComponentsInChildren<UnityEngine.UI.Text>())
		{
			Color c = text.color;
			c.a = opacity;
			text.color = c;
		}
	}
}
