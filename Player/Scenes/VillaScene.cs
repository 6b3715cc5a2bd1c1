// The villaMenu scene: the villa's pieces that can be bought (VillaUpgradeElement, each with its
// variants, named by its row of the balance sheet's villa sheet), and VillaGui with the children it
// looks up by name (the money summary with the wedding readiness meter, the purchase window with
// its frame, buy and cancel icons, the map, store and back buttons, the curtain and the outro
// splash), the buy button and choice menu prefabs, the confirm and message boxes, the tutorial,
// the second bed and the babies of the villa's later story, the dialogue window it plays the
// villa's dialogues in, and the trophy pop-up.
using UnityEngine;

namespace Player
{
	static class VillaScene
	{
		/// <summary>The pieces and where they stand in the villa picture: with the house's four that are bought,
		/// the 23 purchases that VillaGui counts as the full villa (the villa trophy's gold); all inside the 4:3 width,
		/// clear of the side buttons there.</summary>
		static readonly string[] s_Upgrades = { "villaUpGarden", "villaUpFountain", "villaUpPool", "villaUpGazebo", "villaUpCribBedding", "villaUpCribBeddingSec",
			"villaUpPalmTree", "villaUpOliveTree", "villaUpLemonTree", "villaUpHedge", "villaUpFlowerBed", "villaUpBench", "villaUpSwing", "villaUpPond",
			"villaUpFence", "villaUpGate", "villaUpLanterns", "villaUpPergola", "villaUpMailbox" };
		static readonly float[][] s_Places = { new[] { -350f, -150f }, new[] { 0f, -180f }, new[] { 350f, -150f }, new[] { 0f, 120f }, new[] { -300f, 150f }, new[] { 300f, 100f },
			new[] { -470f, -150f }, new[] { -450f, -290f }, new[] { -300f, -290f }, new[] { -150f, -290f }, new[] { 0f, -290f }, new[] { 150f, -290f }, new[] { 300f, -290f }, new[] { 470f, -150f },
			new[] { -450f, 250f }, new[] { -150f, 250f }, new[] { 150f, 250f }, new[] { 450f, 250f }, new[] { 0f, 250f } };

		/// <summary>The house's pieces, each with a variant for each of the house's levels: the base and its
		/// roof, whose levels are chosen in the choice menu, and the pieces that follow them (the base's
		/// second piece, the extension and the garage follow the base; their roofs, the base's roof).</summary>
		static readonly string[] s_House = { "villaUpHouseBase", "villaUpHouseBaseB", "villaUpHouseBaseRoof", "villaUpHouseExtension", "villaUpExtensionRoof", "villaUpGarage", "villaUpGarageRoof" };
		static readonly float[][] s_HousePlaces = { new[] { -120f, 0f }, new[] { -40f, 0f }, new[] { -80f, 70f }, new[] { 100f, 0f }, new[] { 100f, 60f }, new[] { 220f, -30f }, new[] { 220f, 40f } };
		const int HouseLevels = 3;

		public static void Make()
		{
			Build.Camera();

			GameObject villa = Build.Object("villa", null, 0f, 0f, 5f);
			Build.Sprite(villa, "game/menu/villaMenu/images/villaBg");
			for (int i = 0; i < s_Upgrades.Length; i++)
				Piece(s_Upgrades[i], villa, s_Places[i][0], s_Places[i][1]);
			for (int i = 0; i < s_House.Length; i++)
				Piece(s_House[i], villa, s_HousePlaces[i][0], s_HousePlaces[i][1], HouseLevels);

			GameObject root = Build.Object("villaGui", null);
			MenuParts.VillaSummary(root, "VillaSummary", -560f, -320f);
			FixWindow(root);
			MenuParts.Placed(MenuParts.IconButton("villaMapButton", root, -600f, 330f), -600f, 330f, true);
			MenuParts.Placed(MenuParts.IconButton("villaStoreButton", root, 600f, -320f, 120f, 80f), 600f, -320f, true);
			MenuParts.Placed(MenuParts.IconButton("villaBackButton", root, 600f, -320f, 120f, 80f), 600f, -320f, true);
			Build.Sprite(Build.Object("villaCurtain", root, 0f, 0f, -20f), "game/menu/villaMenu/images/villaCurtain");
			Build.Sprite(Build.Object("villaOutroSplash", root, 0f, 0f, -21f), "game/menu/villaMenu/images/villaOutroSplash");

			// The second bed and its canopy, shown once the family grows (the villa's second dialogue).
			GameObject bed = Build.Object("villaSecBed", villa, 300f, 150f, -1f);
			Build.Sprite(bed, "game/menu/villaMenu/images/villaSecBed");
			bed.SetActive(false);
			GameObject canopy = Build.Object("villaSecCannopy", villa, 300f, 200f, -1.1f);
			Build.Sprite(canopy, "game/menu/villaMenu/images/villaSecCannopy");
			canopy.SetActive(false);
			ParticleSystem cribParticle = Build.Object("villaSecCribParticle", villa, 300f, 150f, -1.2f).AddComponent<ParticleSystem>();
			// The babies in the cribs, shown once e09 is done; each crib's bedding sets its baby's variant.
			GameObject baby = Piece("villaUpBaby", villa, -300f, 160f);
			baby.SetActive(false);
			GameObject babySec = Piece("villaUpBabySec", villa, 300f, 110f);
			babySec.SetActive(false);

			VillaGui gui = root.AddComponent<VillaGui>();
			gui.m_VillaUpgradeBuyButtonPrefab = BuyButtonPrefab();
			gui.m_VillaUpgradeChoiceMenuPefab = ChoiceMenuPrefab();
			gui.m_ConfirmMenuPrefab = MenuDialogs.ConfirmMenu();
			gui.m_MessageMenuPrefab = MenuDialogs.MessageMenu();
			Build.Set(gui, "m_ButtonsTooltip", MenuParts.Tooltip(root));
			Build.Set(gui, "m_Tutorial", MenuParts.Tutorial(null));
			Build.Set(gui, "m_SecBed", bed);
			Build.Set(gui, "m_SecCannopy", canopy);
			Build.Set(gui, "m_SecCribParticle", cribParticle);
			Build.Set(gui, "m_Baby", baby);
			Build.Set(gui, "m_BabySec", babySec);

			MenuParts.Dialogue(null);
			MenuParts.TrophyPopup(null);
			MenuParts.Sheet("game/assets/common/images/trophies/trophyRealVilla_3x1", 3);
			MenuParts.Sheet("game/assets/common/images/trophies/trophyRealBirth_3x1", 3);
		}

		/// <summary>A piece: its art, and the variant that shows once it is bought: its one variant ("A"), or
		/// with levels the variant of its level (name and level, e.g. villaUpGarage2).</summary>
		static GameObject Piece(string name, GameObject parent, float x, float y, int levels = 0)
		{
			GameObject go = Build.Object(name, parent, x, y, -1f);
			Build.Sprite(go, "game/menu/villaMenu/images/" + name);
			GameObject[] variants = new GameObject[System.Math.Max(levels, 1)];
			for (int i = 0; i < variants.Length; i++)
			{
				string variant = name + (levels == 0 ? "A" : (i + 1).ToString());
				variants[i] = Build.Object(variant, go);
				Build.Sprite(variants[i], "game/menu/villaMenu/images/" + variant);
			}
			VillaUpgradeElement element = go.AddComponent<VillaUpgradeElement>();
			Build.Set(element, "m_Upgrades", variants);
			return go;
		}

		/// <summary>The purchase window: the piece's name and price with the money icon, the frame drawn
		/// around the piece (green when the profile can pay, red when not), and the buy and cancel icons.</summary>
		static void FixWindow(GameObject parent)
		{
			GameObject go = Build.Object("villaFixWindow", parent, 0f, 0f, -10f);
			Build.Sprite(go, "game/menu/villaMenu/images/villaFixWindow");
			MenuParts.IconButton("villaIconBuy", go, 60f, -50f, 60f, 60f);
			MenuParts.IconButton("villaIconProblem", go, -60f, -50f, 60f, 60f);
			Build.Text("villaUpgradeCost", go, 0f, 0f);
			Build.Text("villaUpgradeName", go, 0f, 30f);
			GameObject frame = Build.Object("villaUpgradeFrame", go);
			foreach (string side in new[] { "N", "E", "W", "S", "NE", "NW", "SE", "SW" })
			{
				GameObject piece = Build.Object("villaFrame" + side, frame);
				Build.Sprite(piece, "game/menu/villaMenu/images/villaFrame" + side + "Green");
				VillaFrame villaFrame = piece.AddComponent<VillaFrame>();
				villaFrame.m_green = Resources.Load<Sprite>("game/menu/villaMenu/images/villaFrame" + side + "Green");
				villaFrame.m_red = Resources.Load<Sprite>("game/menu/villaMenu/images/villaFrame" + side + "Red");
			}
			Build.Sprite(Build.Object("VillaMoneyIcon", go, -30f, 0f), "gui/villaMoneyIcon");
			go.AddComponent<VillaFixWindow>().m_FadeTime = 0.3f;
		}

		static GameObject BuyButtonPrefab()
		{
			GameObject go = Build.Object("villaUpgradeBuyButton", null);
			Build.Sprite(go, "game/menu/villaMenu/images/villaUpgradeBuyButton");
			Build.Box(go, 80f, 80f);
			go.AddComponent<VillaUpgradeBuyButton>();
			return Host.Prefab(go);
		}

		/// <summary>The radial menu of variants for pieces that offer a choice; its buttons are made from the
		/// button prefab when it wakes.</summary>
		static GameObject ChoiceMenuPrefab()
		{
			GameObject button = Build.Object("villaChoiceMenuButton", null);
			Build.Sprite(button, "game/menu/choiceMenu/images/choiceButton");
			MenuParts.Polygon(button, 70f, 70f);
			Build.Sprite(Build.Object("icon", button, 0f, 0f, -0.1f), null);
			ChoiceMenuBtn buttonScript = button.AddComponent<ChoiceMenuBtn>();
			buttonScript.m_FadeInTime = 0.2f;
			buttonScript.m_FadeOutTime = 0.2f;
			buttonScript.m_MoveTime = 0.2f;

			GameObject go = Build.Object("villaChoiceMenu", null, 0f, 0f, -8f);
			ChoiceMenu menu = go.AddComponent<ChoiceMenu>();
			menu.m_Button = Host.Prefab(button);
			menu.m_Radius = 80f;
			// A piece with a choice shows the icons of the set named after it.
			menu.m_ChoiceSets = new[]
			{
				new ChoiceMenu.ChoiceSet { Name = "villa", Icons = MenuParts.Frames("game/menu/choiceMenu/images/villaChoice", 4) },
				new ChoiceMenu.ChoiceSet { Name = "villaUpHouseBase", Icons = MenuParts.Frames("game/menu/choiceMenu/images/villaUpHouseBase", HouseLevels) },
				new ChoiceMenu.ChoiceSet { Name = "villaUpHouseBaseRoof", Icons = MenuParts.Frames("game/menu/choiceMenu/images/villaUpHouseBaseRoof", HouseLevels) },
			};
			return Host.Prefab(go);
		}
	}
}
