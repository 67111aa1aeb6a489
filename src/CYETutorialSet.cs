/// <summary>
/// A tutorial to show between moments of play (see CYETutorialUI); its name identifies it.
/// </summary>
public class CYETutorialSet : CYEStuffToShow
{
}
