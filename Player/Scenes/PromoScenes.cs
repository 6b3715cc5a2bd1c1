// The promotion and store scenes: the paywall (Paywall) and the survey build's paywall (PaywallOld),
// the promotion SDK's test screen (testScene: PromoTester with its store, subscription and rating
// screens), and the main menu's promotion buttons that MenuScene places.
using UnityEngine;

namespace Player
{
	public static class PromoScenes
	{
		public static void Register()
		{
			Host.RegisterScene("paywall", PaywallScene);
			Host.RegisterScene("paywallSurvey", PaywallSurveyScene);
			Host.RegisterScene("testScene", TestScene);
		}

		/// <summary>The paywall: logo, the full game's points, Unlock now, Already paid, Exit, and the
		/// loading overlay that the store's wait would show.</summary>
		static void PaywallScene()
		{
			Build.Camera();

			GameObject root = Build.Object("Paywall", null);
			// Exit switches it on to catch the clicks while the promotion screen is up.
			Build.Box(root, 1400f, 800f).enabled = false;
			Paywall paywall = root.AddComponent<Paywall>();

			Build.Sprite(Build.Object("logo", root, 0f, 250f), null);
			// The gallery shows the full game's points one at a time, fading from one to the next.
			GameObject gallery = Build.Object("descriptionGallery", root, 0f, 60f);
			FadingGallery fading = gallery.AddComponent<FadingGallery>();
			fading.m_FadingElements = new Transform[4];
			for (int i = 1; i <= 4; i++)
				fading.m_FadingElements[i - 1] = Build.Text("label" + i, gallery).gameObject.AddComponent<FadingGalleryElement>().transform;
			fading.m_FadeInTime = 0.5f;
			fading.m_FadeOutTime = 0.5f;
			fading.m_WaitTime = 3f;
			Build.Button("unlockNow", root, 0f, -230f, 300f, 70f);

			GameObject paid = Build.Object("alreadyPaid", root, 0f, -310f, -1f);
			Build.Box(paid, 400f, 40f);
			PaywallAlreadyPaidButton alreadyPaid = paid.AddComponent<PaywallAlreadyPaidButton>();
			alreadyPaid.m_Label = Build.Text("label", paid);
			alreadyPaid.m_MouseOverColor = new Color32(255, 220, 120, 255);
			alreadyPaid.m_PushColor = new Color32(200, 160, 60, 255);
			alreadyPaid.m_Paywall = paywall;

			GuiBehavior exit = Build.Button("exit", root, 590f, 330f, 80f, 80f);
			MenuParts.Placed(exit, 590f, 330f, true);

			GameObject loading = Build.Object("LoadingIndicator", root, 0f, 0f, -5f);
			GuiBehavior resume = Build.Button("continueButton", loading, 0f, -100f);
			loading.AddComponent<PaywallLoadingIndicator>().m_ContinueButton = resume.gameObject;
			loading.SetActive(false);
		}

		/// <summary>The survey build's paywall: its text and an exit; any click leaves it.</summary>
		static void PaywallSurveyScene()
		{
			Build.Camera();

			GameObject root = Build.Object("PaywallSurvey", null);
			Build.Text("paywallText", root, 0f, 60f);
			Build.Button("exit", root, 0f, -200f);
			root.AddComponent<PaywallOld>();
		}

		/// <summary>The SDK's test screen: PromoTester on the camera (it draws the SDK's screens after the
		/// camera renders), and its custom screens, for the product and the game the gameconfig names.</summary>
		static void TestScene()
		{
			Camera camera = Build.Camera();
			PromoTester tester = camera.gameObject.AddComponent<PromoTester>();
			tester.GameID = "portable-game";

			tester.Paywall = Build.Object("Paywall", null).AddComponent<PromoPaywall>();
			tester.Paywall.ProductID = "full-version";
			tester.Newsletter = Build.Object("Newsletter", null).AddComponent<PromoSubscription>();
			tester.Newsletter.Type = PromoSubscription.SubscriptionType.Newsletter;
			tester.TellAFriend = Build.Object("TellAFriend", null).AddComponent<PromoSubscription>();
			tester.TellAFriend.Type = PromoSubscription.SubscriptionType.TellAFriend;
			tester.Rating = Build.Object("Rating", null).AddComponent<PromoRating>();
		}

		/// <summary>The main menu's promotion buttons (more games, newsletter, rate), each showing its
		/// language's art, with the discount tag on more games. They stand under the main menu, whose input
		/// switch turns their colliders off with its own. Active only in the build with the promotion SDK
		/// on; elsewhere the view would hide them anyway.</summary>
		public static GameObject MainMenuButtons(GameObject menu)
		{
			GameObject root = Build.Object("mmAMPromoButtons", menu);
			root.SetActive(BuildConfig.ENABLE_EVNENOR);
			string[] names = { "mmAMMoreGamesButton", "mmAMPromoButton", "mmAMRateMe" };
			foreach (string name in names)
				Build.Button<SpriteButton>(name, root, 0f, 0f, 120f, 70f).gameObject.AddComponent<AMPromoButtonLocalizer>();

			GameObject tag = Build.Object("discountTag", root.transform.GetChild(0).gameObject, 50f, 30f, -1f);
			Build.Sprite(tag, null);
			Build.Set(tag.AddComponent<AMPromoDiscount>(), "m_DiscountLabel", Build.Text("discountLabel", tag));
			return root;
		}
	}
}
