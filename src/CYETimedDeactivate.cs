using UnityEngine;

/// <summary>
/// Deactivates its GameObject once TimeToDeactivate seconds have passed while enabled. FixedTime
/// counts unscaled time, so a paused game still closes the panel.
/// </summary>
public class CYETimedDeactivate : MonoBehaviour
{
	public float TimeToDeactivate = 1.0f;
	public bool FixedTime = false;

	private float DeactivateCounter = 0.0f;

	public void ResetDeactivateCounter()
	{
		DeactivateCounter = 0.0f;
	}

	void Update()
	{
		DeactivateCounter += FixedTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (DeactivateCounter >= TimeToDeactivate)
		{
			ResetDeactivateCounter();
			enabled = false;
			gameObject.SetActive(false);
		}
	}
}
