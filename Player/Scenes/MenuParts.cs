// The parts that the level map, the collector's edition menu, the trophy, cutscene and villa scenes
// share: icon buttons, parts placed on the view, the level map's pieces (level button, level info
// panel, indicator, tooltip, guide), the tutorial bubble with its arrow, the trophy pop-up, the
// dialogue window, and sprite sheets that Resources hands out by folder.
using TMPro;
using UnityEngine;

namespace Player
{
	static class MenuParts
	{
		/// <summary>An icon button a unit in front of its parent: its (blank) art, the collider where clicks
		/// land, and the behaviour that takes them. Polygon where the script switches only polygon colliders.</summary>
		public static T IconButton<T>(string name, GameObject parent, float x, float y, float width = 80f, float height = 80f, bool polygon = false) where T : GuiBehavior
		{
			GameObject go = Build.Object(name, parent, x, y, -1f);
			Build.Sprite(go, "gui/" + name);
			if (polygon) Polygon(go, width, height);
			else Build.Box(go, width, height);
			return go.AddComponent<T>();
		}

		public static GuiBehavior IconButton(string name, GameObject parent, float x, float y, float width = 80f, float height = 80f, bool polygon = false)
		{
			return IconButton<GuiBehavior>(name, parent, x, y, width, height, polygon);
		}

		public static PolygonCollider2D Polygon(GameObject go, float width, float height)
		{
			float w = width * 0.5f, h = height * 0.5f;
			PolygonCollider2D polygon = go.AddComponent<PolygonCollider2D>();
			polygon.points = new[] { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) };
			return polygon;
		}

		/// <summary>A part that a GuiResponsive keeps at its offset from the middle of the view; a side part
		/// at its offset from the nearer side of a 16:9 view, so that it keeps to a narrower window.</summary>
		public static GameObject Placed(GameObject part, float x, float y, bool side = false)
		{
			part.transform.position = new Vector3(x, y, part.transform.position.z);
			GuiResponsive responsive = part.AddComponent<GuiResponsive>();
			if (side)
			{
				Build.Set(responsive, "mAnchor", x < 0f ? GuiResponsive.GuiAnchor.MiddleLeft : GuiResponsive.GuiAnchor.MiddleRight);
				Build.Set(responsive, "mBounds", false);
				x -= Mathf.Sign(x) * Build.ViewHalfHeight * 16f / 9f;
			}
			Build.Set(responsive, "mOffset", new Vector2(x, y));
			return part;
		}

		public static T Placed<T>(T part, float x, float y, bool side = false) where T : Component
		{
			Placed(part.gameObject, x, y, side);
			return part;
		}

		/// <summary>A sprite sheet: its frames registered under the folder, as Resources.LoadAll finds them.</summary>
		public static Sprite[] Sheet(string folder, int frames)
		{
			string name = folder.Substring(folder.LastIndexOf('/') + 1);
			Sprite[] sheet = new Sprite[frames];
			for (int i = 0; i < frames; i++)
			{
				string path = folder + "/" + name + "_" + i;
				sheet[i] = Resources.Load<Sprite>(path);
				Host.RegisterAsset(path, sheet[i]);
			}
			return sheet;
		}

		/// <summary>Frames of art that a script holds as a sprite array (node frames, chest icons).</summary>
		public static Sprite[] Frames(string path, int frames)
		{
			Sprite[] sprites = new Sprite[frames];
			for (int i = 0; i < frames; i++)
				sprites[i] = Resources.Load<Sprite>(path + "_" + i);
			return sprites;
		}

		// ---- the level map's pieces ----

		/// <summary>A level's node: the art and its box collider, the star, bonus and dev
		/// icons LevelButton shows, and the node frames for neutral, bronze, silver and gold.</summary>
		public static T LevelButton<T>(string id, GameObject parent, float x, float y) where T : LevelButton
		{
			GameObject go = Build.Object(id, parent, x, y, -2f);
			Build.Sprite(go, "game/menu/levelMenu/images/levelNode");
			Build.Box(go, 70f, 70f);
			GameObject timed = Build.Object("timedStar", go, -15f, 38.8f, -0.1f);
			Build.Sprite(timed, "game/menu/levelMenu/images/levelStarTimed");
			timed.AddComponent<FrameAssist>().Frames = Frames("game/menu/levelMenu/images/levelStarTimed", 3);
			GameObject expert = Build.Object("expertStar", go, 13f, 39f, -0.1f);
			Build.Sprite(expert, "game/menu/levelMenu/images/levelStarExpert");
			expert.AddComponent<FrameAssist>().Frames = Frames("game/menu/levelMenu/images/levelStarExpert", 3);
			GameObject bonus = Build.Object("bonusReward", go, -30f, -30f, -0.1f);
			Build.Sprite(bonus, "game/menu/levelMenu/images/levelBonusReward");
			GameObject dev = Build.Object("devReward", go, 30f, -30f, -0.1f);
			Build.Sprite(dev, "game/menu/levelMenu/images/levelDevReward");
			// The stars and rewards show only for completed levels.
			timed.SetActive(false);
			expert.SetActive(false);
			bonus.SetActive(false);
			dev.SetActive(false);

			T button = go.AddComponent<T>();
			Build.Set(button, "m_LevelId", id);
			Build.Set(button, "m_TimedStar", timed);
			Build.Set(button, "m_ExpertStar", expert);
			Build.Set(button, "m_BDGReward", bonus);
			Build.Set(button, "m_DevReward", dev);
			Build.Set(button, "m_NeutralNode", Frames("game/menu/levelMenu/images/levelNodeNeutral", 4));
			Build.Set(button, "m_BronzeNode", Frames("game/menu/levelMenu/images/levelNodeBronze", 4));
			Build.Set(button, "m_SilverNode", Frames("game/menu/levelMenu/images/levelNodeSilver", 4));
			Build.Set(button, "m_GoldNode", Frames("game/menu/levelMenu/images/levelNodeGold", 4));
			return button;
		}

		/// <summary>The panel that shows the chosen level: chapter and title, best time and score, and the
		/// mole, chest and coin goal icons with their ticks.</summary>
		public static LevelInfo LevelInfoPanel(GameObject parent)
		{
			GameObject go = Build.Object("levelInfo", parent, 0f, 0f, -3f);
			Build.Sprite(go, "game/menu/levelMenu/images/levelInfoBg");
			LevelInfo info = go.AddComponent<LevelInfo>();
			Build.Set(info, "m_TextTitle", Build.Text("levelInfoTitle", go, 0f, 70f));
			Build.Set(info, "m_TextSubtitle", Build.Text("levelInfoSubtitle", go, 0f, 40f));
			Build.Set(info, "m_TextScore", Build.Text("levelInfoScore", go, 0f, 0f));
			Build.Set(info, "m_TextInfo", Build.Text("levelInfoText", go, 0f, -20f));
			string[] icons = { "Mole", "Chest", "Coin" };
			for (int i = 0; i < icons.Length; i++)
			{
				GameObject icon = Build.Object("levelInfoIcon" + icons[i], go, -70f + 70f * i, -60f);
				Build.Set(info, "m_Icon" + icons[i], Build.Sprite(icon, "game/menu/levelMenu/images/levelInfoIcon" + icons[i]));
				Build.Set(info, "m_Icon" + icons[i] + "Tick", Build.Sprite(Build.Object("tick", icon, 15f, -15f), "game/menu/levelMenu/images/levelInfoTick"));
			}
			Build.Set(info, "m_IconChestSilverSprite", Resources.Load<Sprite>("game/menu/levelMenu/images/levelInfoIconChestSilver"));
			Build.Set(info, "m_IconChestGoldSprite", Resources.Load<Sprite>("game/menu/levelMenu/images/levelInfoIconChestGold"));
			return info;
		}

		/// <summary>The tooltip over the menu buttons; shown when a button is hovered.</summary>
		public static ButtonsTooltip Tooltip(GameObject parent)
		{
			GameObject go = Build.Object("buttonsTooltip", parent, 0f, 0f, -4f);
			Build.Sprite(go, "gui/buttonsTooltip");
			ButtonsTooltip tooltip = go.AddComponent<ButtonsTooltip>();
			Build.Set(tooltip, "m_TextTitle", Build.Text("buttonsTooltipText", go));
			go.SetActive(false);
			return tooltip;
		}

		/// <summary>The pulsing marker behind the chosen level or region.</summary>
		public static LevelIndicator Indicator(GameObject parent)
		{
			GameObject go = Build.Object("levelIndicator", parent, 0f, 0f, 0f);
			Build.Sprite(go, "game/menu/levelMenu/images/levelIndicator");
			LevelIndicator indicator = go.AddComponent<LevelIndicator>();
			indicator.m_Offset = new Vector3(0f, 0f, 1f);
			indicator.Min = 1f;
			indicator.Max = 1.15f;
			indicator.Time = 0.6f;
			return indicator;
		}

		/// <summary>The guide window: the page's image and text, the arrows to the pages beside it and the
		/// close button. Its buttons have polygon colliders, which the guide switches as it shows and hides.</summary>
		public static GuideMenu Guide(GameObject parent)
		{
			GameObject go = Build.Object("guideMenu", parent, 0f, 0f, -20f);
			Build.Sprite(go, "game/menu/guideMenu/images/guideBg");
			IconButton("guideLeft", go, -300f, -200f, 80f, 80f, true);
			IconButton("guideRight", go, 300f, -200f, 80f, 80f, true);
			IconButton("guideX", go, 330f, 230f, 60f, 60f, true);
			GameObject textFrame = Build.Object("guideTextFrame", go, 120f, 0f);
			Build.Text("guideText", textFrame);
			GameObject image = Build.Object("guideImage", go, -160f, 20f);
			Build.Sprite(image, null);
			image.AddComponent<FrameAssist>();
			return go.AddComponent<GuideMenu>();
		}

		// ---- overlays ----

		/// <summary>The tutorial bubble with its text, OK and skip buttons, and the arrow it points with.</summary>
		public static Tutorial Tutorial(GameObject parent, float z = -30f)
		{
			GameObject go = Build.Object("tutorial", parent, 0f, 0f, z);
			Build.Sprite(go, "game/menu/tutorial/images/tutorialBubble");
			Build.Text("tutorialDesc", go, 0f, 30f);
			Build.Button("tutorialOkButton", go, 80f, -70f, 140f, 50f);
			Build.Button("tutorialSkipButton", go, -80f, -70f, 140f, 50f);
			Tutorial tutorial = go.AddComponent<Tutorial>();
			tutorial.m_FadeInTime = 0.3f;
			tutorial.m_FadeOutTime = 0.3f;

			GameObject arrow = Build.Object("tutorialArrow", null);
			Build.Sprite(arrow, "game/menu/tutorial/images/tutorialArrow");
			GameObject light = Build.Object("tutorialArrowLight", arrow);
			Build.Sprite(light, "game/menu/tutorial/images/tutorialArrowLight");
			arrow.AddComponent<TutorialArrow>().m_ArrowLightTransform = light.transform;
			tutorial.m_TutorialArrowPrefab = Host.Prefab(arrow);
			return tutorial;
		}

		/// <summary>The pop-up that shows a trophy as it is earned: its icon and name.</summary>
		public static IngameTrophy TrophyPopup(GameObject parent)
		{
			GameObject go = Build.Object("ingameTrophy", parent, 0f, 300f, -40f);
			Build.Sprite(go, "gui/ingameTrophyBg");
			GameObject icon = Build.Object("trophyIcon", go, -120f, 0f);
			Build.Sprite(icon, null);
			icon.AddComponent<FrameAssist>();
			Build.Text("trophyDescTitle", go, 40f, 0f);
			IngameTrophy trophy = go.AddComponent<IngameTrophy>();
			trophy.m_FadeTime = 0.5f;
			trophy.m_TrophyVisibleTime = 3f;
			return trophy;
		}

		/// <summary>The dialogue window: the mattes, the two characters and their text fields, the skip
		/// button, and the collider over the view that a click anywhere lands on to go on. The skip button
		/// is placed by its GuiResponsive on the GUI plane (z 0); the click catcher stands there too,
		/// drawn above the rest and below the button, so a click goes on and the button skips.</summary>
		public static DialogueMenu Dialogue(GameObject parent)
		{
			GameObject go = Build.Object("dialogueMenu", parent);
			Build.Sprite(go, null).sortingOrder = 50;
			Build.Box(go, 1f, 1f);
			Build.Sprite(Build.Object("dialogueUp", go, 0f, 500f), "game/menu/dialogueMenu/images/dialogueMatte");
			Build.Sprite(Build.Object("dialogueDown", go, 0f, -500f), "game/menu/dialogueMenu/images/dialogueMatte");
			foreach (string side in new[] { "Left", "Right" })
			{
				float x = side == "Left" ? -400f : 400f;
				Build.Sprite(Build.Object("character" + side, go, x, -150f), null);
				GameObject field = Build.Object("fieldFor" + side, go, -x * 0.5f, -300f);
				Build.Sprite(field, "game/menu/dialogueMenu/images/dialogueField");
				Build.Text("nameFor" + side, field, 0f, 40f);
				Build.Text("textFor" + side, field, 0f, 0f);
				Build.Text("continueFor" + side, field, 0f, -40f);
			}
			GameObject skip = Build.Object("button", go, 560f, 330f, -1f);
			Build.Sprite(skip, "gui/dialogueSkipButton").sortingOrder = 60;
			Polygon(skip, 160f, 50f);
			Build.Text("label", skip);
			skip.AddComponent<GuiBehavior>();
			Placed(skip, 560f, 330f, true);
			return go.AddComponent<DialogueMenu>();
		}

		/// <summary>The panel with the profile's villa money, and the wedding readiness meter beside it.</summary>
		public static VillaSummary VillaSummary(GameObject parent, string name, float x, float y)
		{
			GameObject go = Build.Object(name, parent, 0f, 0f, -1f);
			Build.Sprite(go, "gui/villaSummary");
			Build.Text("villaSummaryCash", go, 20f, 0f);
			GameObject wedding = Build.Object("weddingReadiness", go, 0f, -60f);
			GameObject meter = Build.Object("weddingReadinessMeter", wedding);
			Build.Sprite(meter, "gui/weddingReadiness");
			meter.AddComponent<FrameAssist>().Frames = Frames("gui/weddingReadiness", 8);
			wedding.AddComponent<WeddingReadiness>();
			Placed(go, x, y, true);
			return go.AddComponent<VillaSummary>();
		}
	}
}
