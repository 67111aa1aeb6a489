using UnityEngine;

//////////////////////////////////////////////
//
// CYESimpleMover
//
// Glides the object from StartPos to DestPos at Speed while IsDuringMovement (a squad's flag
// and clickable mesh follow the squad this way). Start and destination at the current place
// keep it still.
//
//////////////////////////////////////////////
public class CYESimpleMover : MonoBehaviour
{
	/// <summary>
	/// World units per second.
	/// </summary>
	public float Speed = 1f;

	[HideInInspector]
	public Vector3 StartPos;
	[HideInInspector]
	public Vector3 DestPos;
	[HideInInspector]
	public bool IsDuringMovement = false;

	void Awake()
	{
		StartPos = DestPos = transform.position;
	}

	void Update()
	{
		if(!IsDuringMovement)
			return;

		transform.position = Vector3.MoveTowards(transform.position, DestPos, Speed * Time.deltaTime);
		if(transform.position == DestPos)
			IsDuringMovement = false;
	}
}
