using UnityEngine;

/// <summary>
/// Entry point of the achievements: holds the ATAchievements the game reports to.
/// </summary>
public class AchieveThat : MonoBehaviour
{
	private static AchieveThat m_Instance = null;

	public static AchieveThat Get()
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType<AchieveThat>();
		}
		return m_Instance;
	}

	public ATAchievements Achievements;

	/// <summary>
	/// Whether the menus offer a button that shows the achievements.
	/// </summary>
	public bool ShowAchievementsButton = true;

	void Awake()
	{
		m_Instance = this;
		if (Achievements == null)
		{
			Achievements = GetComponent<ATAchievements>();
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}
