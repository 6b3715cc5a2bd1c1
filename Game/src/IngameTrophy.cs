/*
 * Shows one trophy notification at a time and queues any request that arrives while the panel is
 * up. showTrophy loads the trophy's sprite frames, picks the frame for the level, sets the
 * localized title, plays a sound and fades the panel in. After m_TrophyVisibleTime,
 * hideTrophyPanel fades it out. After a further m_FadeTime, showQueuedTrophy clears Shown and
 * replays the oldest queued request. Shown and m_TrophyQueue together keep the notifications in
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngameTrophy : MonoBehaviour
{
	public class TrophyInfo
	{
		public string trophyRealName;

		public int level;
	}

	/// <summary>
	/// The first Awake sets this; any later instance only logs an error and leaves it pointing at
	/// the first.
	/// </summary>
	public static IngameTrophy Instance;

	public float m_FadeTime;

	public float m_TrophyVisibleTime;

	private Transform m_TrophyIcon;

	private TMPro.TextMeshPro m_TrophyTitleTextObj;

	public bool Shown { get; private set; }

	/// <summary>
	/// Requests made while Shown is true, replayed first-in first-out.
	/// </summary>
	private Queue<TrophyInfo> m_TrophyQueue = new Queue<TrophyInfo>();

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Debug.LogError("Second ingame trophy menu created. Why?");
		}
		m_TrophyIcon = base.transform.FindChild("trophyIcon");
		m_TrophyTitleTextObj = base.transform.FindChild("trophyDescTitle").GetComponent<TMPro.TextMeshPro>();
		// Outside the QA test scene the panel starts fully transparent, so nothing shows until
		// showComponents fades it in.
		if (Application.loadedLevelName != "QATestScene")
		{
			Utils.SetOpacity(base.gameObject, 0f);
		}
		else
		{
			Utils.Show(m_TrophyTitleTextObj);
		}
	}

	private void Start()
	{
	}

	public void showTrophy(string trophyRealName, int level)
	{
		// Shown stays true through the fade-out as well, so requests in that window are queued
		// too.
		if (Shown)
		{
			TrophyInfo trophyInfo = new TrophyInfo();
			trophyInfo.trophyRealName = trophyRealName;
			trophyInfo.level = level;
			m_TrophyQueue.Enqueue(trophyInfo);
			return;
		}
		LangManager langManager = Singleton<LangManager>.Instance;
		Sprite[] trophySprites = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/" + trophyRealName + "_3x1");
		// On a missing asset this returns without setting Shown or scheduling a hide, so queued
		// entries are not advanced by this call.
		if (trophySprites.Length == 0)
		{
			Debug.LogError("ERROR! There is no " + trophyRealName + "_3x1 asset");
			return;
		}
		m_TrophyIcon.GetComponentInChildren<FrameAssist>().Frames = trophySprites;
		// level is 1-based: level 1 uses trophySprites[0], so level must lie between 1 and the
		// number of loaded frames.
		m_TrophyIcon.GetComponent<SpriteRenderer>().sprite = trophySprites[level - 1];
		if (trophyRealName.Contains("CE"))
		{
			m_TrophyIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		}
		else
		{
			m_TrophyIcon.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		// The text key is built by concatenation; for example, name "trophyRealMole" and level 2
		// give "trophyRealMoleName2".
		m_TrophyTitleTextObj.text = langManager.GetText(trophyRealName + "Name" + level);
		Singleton<AudioManager>.Instance.PlayFX("g_achievement", base.transform.position);
		showComponents(true);
		Shown = true;
		// The delayed call is found by method name, so the string must match hideTrophyPanel
		// exactly.
		Invoke("hideTrophyPanel", m_TrophyVisibleTime);
	}

	public void hideTrophyPanel()
	{
		showComponents(false);
		Invoke("showQueuedTrophy", m_FadeTime);
	}

	public void showQueuedTrophy()
	{
		Shown = false;
		if (m_TrophyQueue.Count > 0)
		{
			TrophyInfo trophyInfo = m_TrophyQueue.Dequeue();
			showTrophy(trophyInfo.trophyRealName, trophyInfo.level);
		}
	}

	private void showComponents(bool isTrue)
	{
		if (isTrue)
		{
			Utils.LeanFadeTo(base.gameObject, 1f, m_FadeTime);
		}
		else
		{
			Utils.LeanFadeTo(base.gameObject, 0f, m_FadeTime);
		}
	}

	/// <summary>
	/// Changes only the title text; it does not touch Shown, the queue or the fading.
	/// </summary>
	public void SetContent(string title)
	{
		m_TrophyTitleTextObj.text = title;
	}
}
