/*
 * A social button for a given platform. Awake loads its sprite by button type, then keeps the
 * object active only when the platform matches, wiring its click to the matching SocialManager
 * call. GameCenter buttons are always turned off here; GameCircle needs IsAmazon and both Google
 * types need IsGoogle. OnValidate reruns the sprite setup so the editor shows the right image when
 * the type changes.
 */
using UnityEngine;

[RequireComponent (typeof(SpriteRenderer))]
public class SocialButton : GuiBehavior {
	private enum BUTTON_TYPE {
		GameCenter,
		GameCircle,
		GoogleAchievements,
		GoogleLeaderboards,
	}

	[SerializeField]
	private BUTTON_TYPE m_ButtonType;

	/// <summary>
	/// Resources paths are relative to a Resources folder and carry no file extension.
	/// </summary>
	private readonly string m_SocialImgFolderPath = "game/assets/common/images/social/";
	private readonly string m_GameCenterButtonImgName = "gameCenterButton";
	private readonly string m_GameCircleButtonImgName = "gameCircleButton";
	private readonly string m_GoogleAchievementsButtonImgName = "googleAchievementsButton";
	private readonly string m_GoogleLeaderboardsButtonImgName = "googleLeaderboardsButton";
	

	public override void Awake() {
		base.Awake();
		
		SetupSprite();
		
		SetupAction();
	}
	
	
	void SetupSprite() {
		string fullImagePath = m_SocialImgFolderPath;
		switch (m_ButtonType) {
		case BUTTON_TYPE.GameCenter:
			fullImagePath += m_GameCenterButtonImgName;
			break;

		case BUTTON_TYPE.GameCircle:
			fullImagePath += m_GameCircleButtonImgName;
			break;

		case BUTTON_TYPE.GoogleAchievements:
			fullImagePath += m_GoogleAchievementsButtonImgName;
			break;

		case BUTTON_TYPE.GoogleLeaderboards:
			fullImagePath += m_GoogleLeaderboardsButtonImgName;
			break;
		
		default:
			fullImagePath += m_GameCenterButtonImgName;
			return;
		}
		GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(fullImagePath);
	}


	/// <summary>
	/// Deactivating in Awake hides the button and stops its updates and input; click handlers are
	/// assigned only for buttons that stay active.
	/// </summary>
	void SetupAction() {
		switch (m_ButtonType) {
		case BUTTON_TYPE.GameCenter:
			gameObject.SetActive(false);
			return;
		
		case BUTTON_TYPE.GameCircle:
			if (!Singleton<SocialManager>.Instance.IsAmazon){
				gameObject.SetActive(false);
				return;
			}

			OnMouseClick = delegate {
				OnGameCircleClick();
			};
			break;
		
		case BUTTON_TYPE.GoogleAchievements:
			if (!Singleton<SocialManager>.Instance.IsGoogle){
				gameObject.SetActive(false);
				return;
			}

			OnMouseClick = delegate {
				OnGoogleAchievementsClick();
			};
			break;
		
		case BUTTON_TYPE.GoogleLeaderboards:
			if (!Singleton<SocialManager>.Instance.IsGoogle){
				gameObject.SetActive(false);
				return;
			}
			
			OnMouseClick = delegate {
				OnGoogleLeaderboardsClick();
			};
			break;
		
		default:
			gameObject.SetActive(false);
			return;
		}
		
		gameObject.SetActive(true);
	}
	
	
	///////////////////////// World Button Events ///////////////////////////////

	public void OnGameCenterClick() {
		// Skipped while SocialManager is handling its own request.
		if (Singleton<SocialManager>.Instance.IsProcessingInternalRequest) {
			return;
		}
		
		Singleton<SocialManager>.Instance.ShowAchievementUI();
	}
	public void OnGameCircleClick() {
		Singleton<SocialManager>.Instance.ShowAchievementUI();
	}


	///////////////////////// World Button Events End ///////////////////////////////
	public void OnGoogleLeaderboardsClick() {
		Singleton<SocialManager>.Instance.ShowLeaderbordUI();
	}
	public void OnGoogleAchievementsClick() {
		Singleton<SocialManager>.Instance.ShowAchievementUI();
	}

	void OnValidate() {
		SetupSprite();
	}
}
