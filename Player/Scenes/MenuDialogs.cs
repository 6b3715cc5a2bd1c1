// The dialog prefabs of the menu scene, which MainMenu instantiates: each holds the children its
// script looks up by name, texts where the script writes them and colliders where clicks land.
// Dialogs stand in front of the main menu (lower z), and the message and confirm boxes in front of
// the dialogs they answer.
using TMPro;
using UnityEngine;

namespace Player
{
	static class MenuDialogs
	{
		const int ProfileSlots = 5;

		public static GameObject PlayerList()
		{
			GameObject root = Build.Object("PlayerList", null, 0f, 0f, -10f);
			// The list's own collider, which it switches with its buttons' colliders.
			Build.Box(root, 500f, 560f);
			PlayerList list = root.AddComponent<PlayerList>();
			list.m_FadeInTime = 0.3f;
			Build.Text("selectPlayerText", root, 0f, 230f);
			list.m_PlayerListButtons = new Transform[ProfileSlots];
			for (int i = 0; i < ProfileSlots; i++)
				list.m_PlayerListButtons[i] = Build.Button("playerListPlayer" + (i + 1), root, 0f, 150f - 70f * i, 400f, 60f).transform;
			Build.Button("playerListCreateBtn", root, -160f, -230f, 150f, 60f);
			Build.Button("playerListDeleteBtn", root, 0f, -230f, 150f, 60f);
			Build.Button("playerListSelectBtn", root, 160f, -230f, 150f, 60f);
			return Host.Prefab(root);
		}

		public static GameObject PlayerCreateMenu()
		{
			GameObject root = Build.Object("PlayerCreateMenu", null, 0f, 0f, -10f);
			PlayerCreateMenu create = root.AddComponent<PlayerCreateMenu>();
			create.m_PlayerNameMaxLength = 16;
			create.m_FadeInTime = 0.3f;
			Build.Text("playerCreateText", root, 0f, 150f);
			Build.Text("playerCreateEnterNameText", root, 0f, 80f);
			GameObject box = Build.Text("playerCreateBox", root, 0f, 0f).gameObject;
			Build.Box(box, 300f, 50f);
			box.AddComponent<GuiInput>();
			// Awake swaps the two buttons' places.
			Build.Button("playerCreateBtn", root, 110f, -100f);
			Build.Button("playerCancelBtn", root, -110f, -100f);
			return Host.Prefab(root);
		}

		/// <summary>The desktop settings: volume sliders with their mutes, the feature switches and the
		/// resolution slider.</summary>
		public static GameObject SettingsMenu()
		{
			GameObject root = Build.Object("SettingsMenu", null, 0f, 0f, -10f);
			root.AddComponent<SettingsMenu>().m_FadeInTime = 0.3f;
			Build.Text("settingsLabel", root, 0f, 300f);
			Slider("profileMenuSettingsMusic", root, 200f);
			Switch("profileMenuSettingsMusicMute", root, 300f, 200f);
			Slider("profileMenuSettingsFX", root, 130f);
			Switch("profileMenuSettingsFXMute", root, 300f, 130f);
			Slider("profileMenuSettingsVO", root, 60f).m_VOSlider = true;
			Switch("profileMenuSettingsVOMute", root, 300f, 60f);
			Switch("profileMenuSettingsTutorials", root, -150f, -20f);
			Switch("profileMenuSettingsProgressBars", root, 150f, -20f);
			Switch("profileMenuSettingsFullscreen", root, -150f, -90f);
			SettingsSlider resolution = Slider("profileMenuSettingsResolutions", root, -170f);
			resolution.m_ResolutionSlider = true;
			Build.Text("LowLabel", resolution.gameObject, -150f, -30f);
			Build.Text("WideLabel", resolution.gameObject, 0f, -30f);
			Build.Text("HighLabel", resolution.gameObject, 150f, -30f);
			Build.Button("profileMenuButtonOK", root, -110f, -280f);
			Build.Button("profileMenuButtonDefault", root, 110f, -280f);
			return Host.Prefab(root);
		}

		// A slider 300 units long: its text, its knob, and a collider over the track that takes the drag.
		static SettingsSlider Slider(string name, GameObject parent, float y)
		{
			GameObject go = Build.Object(name, parent, 0f, y, -1f);
			Build.Text("label", go, -260f, 0f);
			Build.Object("profileMenuSettingsSliderBtn", go).AddComponent<FrameAssist>();
			Build.Box(go, 320f, 40f);
			SettingsSlider slider = go.AddComponent<SettingsSlider>();
			slider.m_SliderSizeX = 300f;
			return slider;
		}

		// A tick box: the clickable button with its text, and the tick that shows the setting.
		static SettingsSwitchButton Switch(string name, GameObject parent, float x, float y)
		{
			GuiBehavior button = Build.Button(name, parent, x, y, 60f, 40f);
			Build.Sprite(Build.Object("profileMenuSwitchTick", button.gameObject), "gui/profileMenuSwitchTick");
			return button.gameObject.AddComponent<SettingsSwitchButton>();
		}

		public static GameObject CreditsMenu()
		{
			// On the GUI plane (z 0), where the menu puts its Close button; the main menu's colliders are
			// off while it shows.
			GameObject root = Build.Object("CreditsMenu", null);
			// Sized to the view by the menu, behind the Close button; a click on it turns the page.
			GameObject background = Build.Object("background", root, 0f, 0f, 1f);
			Build.Box(background, 1f, 1f);
			background.AddComponent<CreditsMenuBg>();
			GuiBehavior back = Build.Button("btnBack", root, 0f, -300f);
			Build.Sprite(back.gameObject, "gui/btnBack");
			CreditsMenu credits = root.AddComponent<CreditsMenu>();
			credits.m_CreditsTextPrefab = Host.Prefab(Build.Text("creditsText", null).gameObject);
			return Host.Prefab(root);
		}

		public static GameObject DifficultyMenu()
		{
			GameObject root = Build.Object("DifficultyMenu", null, 0f, 0f, -10f);
			TextButton relaxed = Build.TextButton("difficultyRelaxedBtn", root, -250f, 100f, "difficultyRelaxed");
			TextButton timed = Build.TextButton("difficultyTimedBtn", root, 0f, 100f, "difficultyTimed");
			TextButton expert = Build.TextButton("difficultyExpertBtn", root, 250f, 100f, "difficultyExpert");
			TextMeshPro description = Build.Text("difficultyDescription", root, 0f, 0f);
			TextButton ok = Build.TextButton("difficultyOkBtn", root, -110f, -200f, "profileMenuButtonOK");
			TextButton reset = Build.TextButton("difficultyDefaultBtn", root, 110f, -200f, "profileMenuButtonDefault");
			DifficultyMenu menu = root.AddComponent<DifficultyMenu>();
			Build.Set(menu, "m_ButtonOk", ok);
			Build.Set(menu, "m_ButtonDefault", reset);
			Build.Set(menu, "m_ToggleRelaxedMode", relaxed);
			Build.Set(menu, "m_ToggleTimedMode", timed);
			Build.Set(menu, "m_ToggleExpertMode", expert);
			Build.Set(menu, "m_RelaxedLabel", relaxed.GetComponentInChildren<TextMeshPro>());
			Build.Set(menu, "m_TimedLabel", timed.GetComponentInChildren<TextMeshPro>());
			Build.Set(menu, "m_ExpertLabel", expert.GetComponentInChildren<TextMeshPro>());
			Build.Set(menu, "m_LabelDescripton", description);
			Build.Set(menu, "m_LangKeyRelaxedDescription", "difficultyRelaxedDescription");
			Build.Set(menu, "m_LangKeyTimedDescription", "difficultyTimedDescription");
			Build.Set(menu, "m_LangKeyExpertDescription", "difficultyExpertDescription");
			Build.Set(menu, "m_FadeInTime", 0.3f);
			Build.Set(menu, "m_FadeOutTime", 0.3f);
			return Host.Prefab(root);
		}

		public static GameObject ConfirmMenu()
		{
			GameObject root = Build.Object("ConfirmMenu", null, 0f, 0f, -30f);
			root.AddComponent<ConfirmMenu>();
			Build.Text("confirmText", root, 0f, 60f);
			// Start swaps the two buttons' places.
			Build.PolygonButton("confirmYes", root, 110f, -60f);
			Build.PolygonButton("confirmNo", root, -110f, -60f);
			return Host.Prefab(root);
		}

		public static GameObject MessageMenu()
		{
			GameObject root = Build.Object("MessageMenu", null, 0f, 0f, -40f);
			root.AddComponent<MessageMenu>();
			Build.Text("messageText", root, 0f, 60f);
			Build.PolygonButton("messageOk", root, 0f, -60f);
			return Host.Prefab(root);
		}
	}
}
