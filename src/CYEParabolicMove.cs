using UnityEngine;

//////////////////////////////////////////////
//
// CYEParabolicMove
//
// Throws the object in an arc from where it is to a random place between MinDestinationPlace
// and MaxDestinationPlace (used by the beer tribute icons).
//
//////////////////////////////////////////////
public class CYEParabolicMove : MonoBehaviour
{
	public Vector2 MinDestinationPlace;
	public Vector2 MaxDestinationPlace;

	/// <summary>
	/// Seconds of the flight and the top height of the arc above the straight line.
	/// </summary>
	public float MoveTime = 1f;
	public float Height = 1f;

	[HideInInspector]
	public Vector3 DestinationPlace;

	Vector3 StartPlace;
	float Timer = 0f;
	bool IsMoving = false;

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllParabolicMoves.Contains(this))
			CYEWorldController.Get().AllParabolicMoves.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllParabolicMoves.Remove(this);
	}

	/// <summary>
	/// Starts the flight again from the current position to a new random destination.
	/// </summary>
	public void Ini()
	{
		StartPlace = transform.position;
		DestinationPlace = new Vector3(Random.Range(MinDestinationPlace.x, MaxDestinationPlace.x), Random.Range(MinDestinationPlace.y, MaxDestinationPlace.y), StartPlace.z);
		Timer = 0f;
		IsMoving = true;
	}

	void Update()
	{
		if(!IsMoving)
			return;

		Timer += Time.deltaTime;
		float t = MoveTime > 0 ? Mathf.Clamp01(Timer / MoveTime) : 1f;

		// 4t(1-t) is 0 at both ends and 1 half way.
		Vector3 position = Vector3.Lerp(StartPlace, DestinationPlace, t);
		position.y += Height * 4f * t * (1f - t);
		transform.position = position;

		if(t >= 1f)
			IsMoving = false;
	}
}
