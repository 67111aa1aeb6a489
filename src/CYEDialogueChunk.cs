/// <summary>
/// One statement of a dialogue set: its localized text and the side its actor stands on.
/// </summary>
[System.Serializable]
public class CYEDialogueChunk
{
	public string Statement = string.Empty;
	public CYEDialogueActorSet.E_SIDE Side = CYEDialogueActorSet.E_SIDE.DEFAULT;
}
