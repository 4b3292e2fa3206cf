/*
 * Rebuilds the achievement list each time Show is called. It removes the old entries, then adds
 * one prefab instance per achievement from the manager. Each entry gets the manager's description
 * and an unlocked flag from UserDataManager's local record.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsListPanel : OverBasePanel
{
	public GameObject SingleAchievementResultPrefab;
	public GameObject AchievementsPanel;

	public void Show(AchievementsManager achievementsManager)
	{
		base.Show();

		// Instanciate all achievements in the panel
		AchievementsPanel.DestroyChildren();

		List<AchievementEnum> achievements = achievementsManager.GetAllAchievements();
		foreach (var achievement in achievements)
		{
			bool unlocked = UserDataManager.IsLocalAchievementCompleted(achievement);
			string description = achievementsManager.GetAchievementDescription(achievement);

			var go = Instantiate(SingleAchievementResultPrefab, AchievementsPanel.transform);
			var singleAchievement = go.GetComponent<SingleAchievementDisplayInList>();
			singleAchievement.transform.localScale = Vector3.one;
			singleAchievement.Setup(description, unlocked);
		}
	}
}
