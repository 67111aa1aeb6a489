/*
 * Animates a finger sprite tracing a path over a list of tiles while a line drawer draws the
 * traced part, and replays the animation after a pause. On the first LateUpdate, Ini rebuilds the
 * working tile list from the copy taken in Awake. When StartFromClosestSquad is set, Ini also
 * trims that list and puts a walking-graph path from the nearest active PLAYER1 squad in front of
 * it. LateUpdate then advances an animation clock, maps it to a current tile index, eases the
 * finger toward that tile, redraws the line up to it and marks tiles behind the finger for
 * subsidence. Once the last tile is reached and the end wait has passed, Ini runs again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CYEFingerDrawPath : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares one evaluator; Ini overwrites its Finger, Squad and input
	/// evaluator right before each FindPath call.
	/// </summary>
	protected static CYEFindPathCostEvaluatorForFinger CostEvaluatorForFinger = new CYEFindPathCostEvaluatorForFinger();

	private CYESquadController ClosestSquad = null;
	public string ClosestSquadType = string.Empty;
	public bool StartFromClosestSquad = false;
	private CYELineDrawer LineDrawer = null;

	private Vector3 Target;
	private Vector3 NewPos;
	public CYELineDrawer LineDrawerPrefab;
	public SpriteRenderer FingerSpriteRender;
	private Animator MyAnimator = null;

	/// <summary>
	/// Ini sets this to the tile count, so the clock advances about one unit per tile.
	/// </summary>
	private float AnimTime = 1;
	private float CurrentAnimTime = 0;

	public float DrawSpeed = 1;

	private Color DefaultColor = Color.white;

	private float WaitBeforeStartTimer = 0;
	public float WaitBeforeStartTime = 1;

	float WaitAfterEndTimer = 0;
	public float WaitAfterEndTime = 1;

	private int CurrentTileID = 0;
	private int PrevTileID = 0;

	bool WasFirstIni = false;

	/// <summary>
	/// Snapshot of the inspector tile list taken in Awake; each Ini rebuilds TilesList from it, so
	/// trimming and path insertion never accumulate across replays.
	/// </summary>
	private List<CYETileController> OriginalTilesList = new List<CYETileController>();
	public List<CYETileController> TilesList = new List<CYETileController>();

	private void Awake()
	{
		OriginalTilesList.Clear();

		foreach(var i in TilesList)
			OriginalTilesList.Add(i);

		if(FingerSpriteRender)
		{
			MyAnimator = FingerSpriteRender.GetComponent<Animator>();
			DefaultColor = FingerSpriteRender.color;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Ini creates the drawer again if it is missing when Ini runs.
		LineDrawer = Instantiate(LineDrawerPrefab);
		LineDrawer.transform.parent = transform;
	}

	private void Ini()
	{
		//Make a reset of tiles
		TilesList.Clear();
		
		foreach(var i in OriginalTilesList)
			TilesList.Add(i);

		if(StartFromClosestSquad && TilesList.Count > 0)
		{
			//Find closest squad
			ClosestSquad = null;
			
			float MinDist = 66666;
			int squadTileIndex = -1;
			int startTileIndex = -1;
		
			// Tiles are scanned from last to first, and every active PLAYER1 squad is tested
			// against each tile; an empty ClosestSquadType accepts any squad type.
			for(int i=TilesList.Count - 1;i >= 0;i--)
			{
				var seltile = TilesList[i];
				foreach(var squad in CYEWorldController.Get().AllSquads)
				{
					if(!squad.isActiveAndEnabled)
						continue;

					if(squad.Player == CYE_PLAYER.PLAYER1)
						if( ClosestSquadType == string.Empty || ClosestSquadType.Contains(squad.SquadType) )
						{
							var tilePos = seltile.transform.position;
							// The z of the tile is set to the squad's z so the distances compare
							// positions in the x/y plane only.
							tilePos.z = squad.transform.position.z;
							if(ClosestSquad)
							{
								// The search stops early once the chosen squad is farther than
								// MinDist from both this tile and the first tile. The start index
								// becomes the index of the squad's own tile in the original list
								// if it is there, otherwise the recorded squadTileIndex, otherwise
								// the current start index plus one.
								if((ClosestSquad.transform.position - tilePos).magnitude > MinDist)
								{
									if((ClosestSquad.transform.position - TilesList[0].transform.position).magnitude > MinDist)
									{
										bool foundorigtile = false;
										int index = 0;
										foreach(var tile in OriginalTilesList)
										{
											if(tile == ClosestSquad.SquadTile)
											{
												foundorigtile = true;
												break;
											}
											
											index++;
										}
										
										if(foundorigtile)
											startTileIndex = index;
										else
											if(squadTileIndex != -1)
												startTileIndex = squadTileIndex;
											else
												startTileIndex ++;
											
										// Setting i to -1 makes the check after the inner loop
										// leave the outer loop as well.
										i = -1;
										break;
									}
								}
							}
						
							// The candidate replaces the current choice when none is chosen yet,
							// when it is closer to this tile, or when the current choice is closer
							// to this tile than the recorded MinDist. squadTileIndex is kept only
							// when the squad stands on this tile.
							if(ClosestSquad == null || (squad.transform.position - tilePos).magnitude < (ClosestSquad.transform.position - tilePos).magnitude || (ClosestSquad.transform.position - tilePos).magnitude < MinDist)
							{
								ClosestSquad = squad;
								MinDist = (ClosestSquad.transform.position - tilePos).magnitude;
								
								startTileIndex = i;
								if(squad.SquadTile == seltile)
									squadTileIndex = i;
								else
									squadTileIndex = -1;
							}
						}
				}
		
				if(i == -1)
					break;
			}
			
			if(ClosestSquad && ClosestSquad.SquadTile)
			{
				if(startTileIndex >= 0)
				{
					// The clamp keeps at least one tile. For example, 4 tiles with a start index
					// of 6 becomes 3, so RemoveRange drops 3 tiles and leaves the last one.
					if(startTileIndex >= TilesList.Count)
						startTileIndex = TilesList.Count-1;

					TilesList.RemoveRange(0, startTileIndex);
				}

				if(TilesList.Count > 0)
				{
					Vector2 a = ClosestSquad.SquadTile.TileIndex;
					Vector2 b = TilesList[0].TileIndex;
					
					CYEFindPathCostEvaluatorForInput inputEvaluator = new CYEFindPathCostEvaluatorForInput();
					inputEvaluator.Squad = ClosestSquad;
				
					CostEvaluatorForFinger.Finger = this;
					CostEvaluatorForFinger.Squad = ClosestSquad;
					CostEvaluatorForFinger.CostEvaluatorForInput = inputEvaluator;

					
					// Path from the squad's tile to the first remaining tile; a null result adds
					// no path tiles.
					List<CYEPathVertex> VertexList = CYEWorldController.Get().WalkingGraph.FindPath(a, b, ClosestSquad.Player, 1, CostEvaluatorForFinger);
					
					List<CYETileController> pathTiles = new List<CYETileController>();
					
					if(VertexList != null)
					{
						// Every returned vertex except the last is added in front of the remaining
						// tiles.
						for(int i=0;i < VertexList.Count - 1;i++)
						{
							var pathVertex = VertexList[i];
							
							pathVertex.Vertex.Position.z = ClosestSquad.transform.position.z;
							pathTiles.Add(pathVertex.Vertex.Tile);
						}
					}
					
					if(pathTiles.Count > 0)
						TilesList.InsertRange(0, pathTiles);
			
					// Makes the squad's own tile the first point of the path whenever the list
					// does not already start with it.
					if(ClosestSquad && ClosestSquad.SquadTile != TilesList[0])
						TilesList.Insert(0, ClosestSquad.SquadTile);
				}
			}
		}

		AnimTime = TilesList.Count;

		if(!LineDrawer)
		{
			LineDrawer = Instantiate(LineDrawerPrefab);
			LineDrawer.transform.parent = transform;
		}

		if(TilesList.Count > 1)
		{
			Target = TilesList[0].transform.position;
			NewPos = Target;
		}

		CurrentAnimTime = 0;
		CurrentTileID = 0;
		WaitBeforeStartTimer = 0;
		WaitAfterEndTimer = 0;

		// Puts the finger on the first tile, with Target and NewPos there too, so movement starts
		// from rest.
		if(CurrentTileID >= 0 && CurrentTileID < TilesList.Count && TilesList.Count > 0)
		{
			transform.position = TilesList[CurrentTileID].transform.position;
			Target = TilesList[CurrentTileID].transform.position;
			NewPos = Target;
		}
		
		if(MyAnimator)
			MyAnimator.Play("FingerUpToDown");
	}

	void OnDrawGizmos()
	{
	}

	public void DrawDebug()
	{
		if(!isActiveAndEnabled)
			return;
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		// Ini is deferred to the first LateUpdate instead of running in Start.
		if(!WasFirstIni)
		{
			Ini();
			WasFirstIni = true;
		}
		
		if(OriginalTilesList.Count > 1 && TilesList.Count > 0 && DrawSpeed > 0 && LineDrawer)
		{
			// Because AnimTime equals the tile count, this is about the clock plus one. With 5
			// tiles and a clock of 2.3, 2.3/5*5+1 = 3.3 truncates to tile 3, and the index is
			// never past the last tile.
			CurrentTileID = (int)Mathf.Clamp( (CurrentAnimTime / AnimTime) * TilesList.Count + 1, 0, TilesList.Count - 1);
			
			//Wait before start
			if(WaitBeforeStartTimer < WaitBeforeStartTime)
			{
				WaitBeforeStartTimer += Time.deltaTime;
				if(WaitBeforeStartTimer > WaitBeforeStartTime)
					WaitBeforeStartTimer = WaitBeforeStartTime;
			}
			else
			{
				// On the first two tiles the step is scaled by the clock plus 0.1, so drawing
				// starts slowly and speeds up; at a clock of 0 it moves at a tenth of the normal
				// rate.
				if(CurrentTileID <= 1)
					CurrentAnimTime += (Time.deltaTime / DrawSpeed) * (CurrentAnimTime + 0.1f);
				else
					CurrentAnimTime += (Time.deltaTime / DrawSpeed);
			}
			
			// End phase: the end wait accumulates, and the animation restarts only when the clock
			// has reached AnimTime and the wait has run out.
			if(CurrentTileID >= TilesList.Count - 1 || TilesList.Count <= 0)
			{
				WaitAfterEndTimer += Time.deltaTime;
				if(CurrentAnimTime >= AnimTime || TilesList.Count <= 0)
				{
					if(WaitAfterEndTimer >= WaitAfterEndTime)
					{
						Ini();
					}
				}
				
				if(TilesList.Count > 1)
					FingerSpriteRender.color = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, DefaultColor.a * Mathf.Clamp(Mathf.Abs(AnimTime + WaitAfterEndTime + WaitAfterEndTimer - CurrentAnimTime), 0, 1));
			}
			
			//Finger visibility
			if(TilesList.Count <= 1)
				FingerSpriteRender.color = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, Mathf.Lerp(FingerSpriteRender.color.a, 0, Time.deltaTime / DrawSpeed));
			else if(CurrentTileID < TilesList.Count - 1)
				FingerSpriteRender.color = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, DefaultColor.a * Mathf.Clamp(Mathf.Clamp(CurrentAnimTime + WaitBeforeStartTimer, 0, 0.25f) / 0.25f, 0, 1));
			
			//Subside target
			if(CurrentTileID == TilesList.Count - 1 && TilesList.Count > 1 && WaitAfterEndTimer < 0.25f)
				TilesList[TilesList.Count - 2].SubsidenceBySquadPersons = true;
			else if(CurrentTileID > 0 && TilesList.Count > 0 && CurrentTileID + 1 <= TilesList.Count - 1)
				TilesList[CurrentTileID - 1].SubsidenceBySquadPersons = true;
			
			// Target eases toward the current tile, and NewPos chases Target. When it is farther
			// than 0.2 away, NewPos moves by a fixed-length step along the direction; when nearer,
			// it moves by a share of the gap. The finger transform then follows NewPos.
			if(TilesList.Count > 1)
			{
				if(CurrentTileID > 0 && CurrentAnimTime > 0)
				{
					Target = Vector3.Lerp(Target, TilesList[CurrentTileID].transform.position, Time.deltaTime * 4 / DrawSpeed);
					if(CurrentTileID <= 1)
						Target = Vector3.Lerp(Target, TilesList[CurrentTileID].transform.position, Time.deltaTime * 8 / DrawSpeed);
					
					var newdif = Target - NewPos;
					var lerptime = Time.deltaTime / (DrawSpeed * 1.05f);
					// On the first two tiles the chase speed also grows with the clock, matching
					// the slow start above.
					if(CurrentTileID <= 1)
						lerptime *= CurrentAnimTime + 0.4f;

					if(newdif.magnitude > 0.2f)
						NewPos += newdif.normalized * (lerptime * 1.5f);
					else
						NewPos += newdif * (lerptime * 3);

					// Editor-only debug line from Target to NewPos, shifted by -2.5 in z.
					Debug.DrawLine(Target + new Vector3(-0.01f, 0.01f, -2.5f), NewPos + new Vector3(-0.01f, 0.01f, -2.5f), Color.yellow);

					var difpos = NewPos - transform.position;
					if(difpos.magnitude > 0.2f && CurrentTileID > 1)
					{
						transform.position += (NewPos - transform.position).normalized * lerptime * 0.9f;
					}
					else
						transform.position = Vector3.Lerp(transform.position, NewPos, (CurrentTileID <= 1 ? 3 : 6) * Time.deltaTime);
				}

				// The line is rebuilt when the tile index changes, and on every frame on the first
				// two tiles and the last tile.
				if(PrevTileID != CurrentTileID || CurrentTileID <= 1 || CurrentTileID == TilesList.Count - 1)
				{
					var Path = new ArrayList();
					for(int i=0;i <= CurrentTileID;i++)
					{
						var pathpoint = new CYELineDrawer.PathVertex();
						pathpoint.Position = TilesList[i].transform.position;
						pathpoint.Correct = false;

						// Past the second point, and before the last DrawSpeed units of the clock,
						// the current tile is left off the line while the finger is still more
						// than 0.5 away, so the line does not run ahead of the finger.
						if(i > 1 && CurrentAnimTime < AnimTime - DrawSpeed)
							if(i == CurrentTileID)
							{
								var newdif = transform.position - pathpoint.Position;
								if(newdif.magnitude > 0.5f)
									break;
							}
						
						Path.Add(pathpoint);
					}

					LineDrawer.SetPath(Path);
					
					PrevTileID = CurrentTileID;
				}
				
				// The lift animation plays at the end once the end wait has passed 0.2, or at once
				// when no end wait is set.
				if(CurrentTileID >= TilesList.Count - 1 && (WaitAfterEndTime <= 0 || WaitAfterEndTimer > 0.2f) && MyAnimator)
					MyAnimator.Play("FingerDownToUp");

				if(CurrentTileID <= 1 && MyAnimator)
					MyAnimator.Play("FingerUpToDown");

				// On tile 1 only the drawer's first child sprite is shown at once; the other child
				// sprites appear only after the clock passes 0.7.
				if(CurrentTileID == 1)
				{
					int i=0;
					foreach(Transform obj in LineDrawer.transform)
					{
						if(obj.GetComponent<SpriteRenderer>())
						{
							if(i == 0)
								obj.GetComponent<SpriteRenderer>().enabled = true;
							else
								obj.GetComponent<SpriteRenderer>().enabled = CurrentAnimTime > .7f;
						}
						
						i++;
					}
				}
			}
		}

		DrawDebug();
	}
	
	void OnDestroy()
	{
		Destroy(LineDrawer);
	}
}
