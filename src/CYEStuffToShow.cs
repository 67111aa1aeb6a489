using UnityEngine;

/// <summary>
/// Base of what the UI shows between moments of play (dialogues, tutorials). One that lives in
/// the scene is shown as soon as the game runs and the world takes it; WasShow then stays set.
/// Its name identifies it in the saved list of shown stuff, so a copy drops the "(Clone)" suffix.
/// </summary>
public class CYEStuffToShow : MonoBehaviour
{
	[HideInInspector]
	public bool WasShow = false;

	protected void Awake()
	{
		gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
	}

	protected void Start()
	{
		TryShow();
	}

	protected void Update()
	{
		TryShow();
	}

	private void TryShow()
	{
		if (!WasShow && Time.timeScale > 0.0f && CYEWorldController.Get())
		{
			WasShow = CYEWorldController.Get().ShowUIStuff(this);
		}
	}
}
