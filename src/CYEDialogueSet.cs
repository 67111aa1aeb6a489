/*
 * Fills a dialogue set's chunk list with text from localization terms named after the object, with
 * an optional category prefix. Awake stores the name without the clone suffix as the set's ID,
 * then reloads the content. A term under the bare name fills one chunk; otherwise the numbered
 * terms name0, name1 and onward are read until one is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using ArabicSupport;
using I2.Loc;

[System.Serializable]
public class CYEDialogueActorSet
{
	public enum E_SIDE
	{
		DEFAULT,
		LEFT,
		RIGHT,
		FORCE_DEFAULT,
		FORCE_LEFT,
		FORCE_RIGHT,
		FORCE_STOP,
		INSTR_LEFT,
		INSTR_RIGHT,
	}

	public string ActorID;

	[HideInInspector]
	public int ActorIDByList;
	public E_SIDE Side;
	public string VoiceOver;
}

public class CYEDialogueSet : CYEStuffToShow
{
	public bool CanBeSkipped = true;
	public bool FreeAccountDialogueType = false;

	public string Category = string.Empty;

	[HideInInspector]
	public string DialogueSetID;

	[HideInInspector]
	public List<CYEDialogueActorSet> ActorSets = new List<CYEDialogueActorSet>();

	[HideInInspector]
	public List<CYEDialogueChunk> Content = new List<CYEDialogueChunk>();


	void Awake()
	{
		base.Awake();

		// we need the initialized root class
		DialogueSetID = gameObject.name.Replace ( "(Clone)", string.Empty );

		ReloadContent();
	}

	private string GetCategory()
	{
		// For example, Category "Intro" gives the prefix "Intro/", while a null or empty category
		// gives no prefix.
		return ( Category != null && Category != string.Empty ) ? Category + "/" : string.Empty;
	}

	public bool ReloadContent()
	{
		if ( CYEGameStateController.ShowOtherLogs )
		{
			Debug.Log ( "ReloadContent for dialogue set: " + DialogueSetID );
		}

		bool foundStatement = false;

		if ( gameObject.name != null )
		{
			string statement = I2.Loc.ScriptLocalization.Get ( GetCategory() + name, false );

			int stmtNo = 0;
			int finalStmtNo = 0;

			bool firstStatementIsEmpty = false;
			// An empty bare term switches to numbered mode, starting from the term with suffix 0.
			if ( statement == null || statement == string.Empty )
			{
				firstStatementIsEmpty = true;
				statement = I2.Loc.ScriptLocalization.Get ( GetCategory() + name + stmtNo.ToString(), false );
			}

			while ( statement != null && statement != string.Empty )
			{
				foundStatement = true;

				// A forced or instruction chunk that is FORCE_STOP, or has empty text, is left
				// empty and skipped without using up the current term, so that term fills the next
				// chunk.
				if ( finalStmtNo < Content.Count && Content[finalStmtNo].Side >= CYEDialogueActorSet.E_SIDE.FORCE_DEFAULT )
				{
					if ( Content[finalStmtNo].Side == CYEDialogueActorSet.E_SIDE.FORCE_STOP
						|| Content[finalStmtNo].Statement == string.Empty ) // adding hardcoded content to an optional, translatable field
					{
						Content[finalStmtNo].Statement = string.Empty;

						finalStmtNo++;
						continue;
					}
				}
				else if ( finalStmtNo >= Content.Count )
				{
					CYEDialogueChunk chunk = new CYEDialogueChunk();
					Content.Add ( chunk );
				}

				Content[finalStmtNo].Statement = statement;
				// stmtNo counts the terms used and finalStmtNo counts the chunks filled, so the
				// two differ once forced chunks have been skipped.
				stmtNo++;
				finalStmtNo++;

				if ( firstStatementIsEmpty )
				{
					statement = I2.Loc.ScriptLocalization.Get ( GetCategory() + name + stmtNo.ToString(), false );
				}
				else
				{
					break;
				}
			}

			// cut the tail
			if ( foundStatement )
			{
				// For example, with terms X0 and X1 and chunk 1 set to FORCE_STOP, chunks 0 and 2
				// get the text and every chunk from 3 onward is removed; if no term is found, the
				// list is left unchanged.
				Content.RemoveRange ( finalStmtNo, Content.Count - finalStmtNo );
			}
		}

		if ( foundStatement && CYEGameStateController.ShowOtherLogs )
		{
			Debug.Log ( "Dialogue Content Reloaded: " + name );
		}

		return foundStatement;
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
		if ( WasShow || Time.timeScale <= 0.0f )
      	{
            return;
      	}
	}
}
