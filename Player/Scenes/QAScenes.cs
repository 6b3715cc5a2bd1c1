// The QA test scene, "QATestScene": the localization tester with the level's own panels that it
// fills (briefing, in-game trophy, tutorial, goal bonus), the goal it lays out in the briefing and
// the achievements test object it shows and hides. Also the QA tools object that this scene and
// the levels hold.
using UnityEngine;

namespace Player
{
	public static class QAScenes
	{
		public static void Register()
		{
			Host.RegisterScene("QATestScene", Make);
		}

		static void Make()
		{
			Build.Camera();
			Tools();

			// The in-game menu that the goal tiles of the briefing look up; switched off, as no level
			// is played here.
			GameObject menu = Build.Object("IngameMenu", null);
			menu.tag = "IngameMenu";
			menu.AddComponent<IngameMenu>().enabled = false;

			QALocalizationTester tester = Build.Object("QALocalizationTester", null).AddComponent<QALocalizationTester>();
			tester.m_GoalPrefab = LevelScenes.GoalPrefab();
			tester.m_BriefingMenuPrefab = LevelScenes.BriefingMenuPrefab();
			// The tester centres the trophy panel through its GuiResponsive.
			GameObject trophy = LevelScenes.TrophyPrefab();
			trophy.AddComponent<GuiResponsive>();
			tester.m_IngameTrophyPrefab = trophy;
			tester.m_TutorialPrefab = LevelScenes.TutorialPrefab();
			tester.m_GoalBonusPrefab = LevelScenes.GoalBonusPrefab();

			GameObject achievements = Build.Object("achievementsTest", null);
			achievements.SetActive(false);
			tester.m_AchievemetnsTestObj = achievements;
		}

		/// <summary>The QA tools (QAToolsManager), held by the levels and the QA test scene: one object kept
		/// from scene to scene, as its language, resolution, HUD and panel choices last the session and
		/// its buttons set them before loading the next scene. The first of those scenes makes it; as a
		/// manager it is kept across loads.</summary>
		public static void Tools()
		{
			if (Object.FindObjectOfType<QAToolsManager>() != null) return;
			GameObject tools = Build.Object("QAToolsManager", null);
			tools.AddComponent<QAToolsManager>();
		}
	}
}
