// The scenes the scripts load, each with the builder that makes what that scene held.
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			Host.RegisterScene("splashScreen", SplashScreenScene.Make);
			Host.RegisterScene("loadingMenu", LoadingMenuScene.Make);
			LevelScenes.Register();
			SpecialObjectLevels.Register();
			HazardLevels.Register();
			StandLevels.Register();
			StoryLevels.Register();
			MenuScenes.Register();
			PromoScenes.Register();
			QAScenes.Register();
		}
	}
}
