/*
 * Shows a story popup whose contents come from a space-separated trigger string. The string picks
 * a portrait, a mystery text key and an optional discovery text key. Showing and hiding switch all
 * child renderers and polygon colliders, and Continue hides the popup and tells IngameMenu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryMenu : MonoBehaviour
{
	private LangManager lang;
	
	private TextMesh m_DiscoveryText;
	private TextMesh m_MysteryText;
	public List<Sprite> m_Heads;
	private SpriteRenderer m_Photo;
	
	void Start ()
	{
		lang = Singleton<LangManager>.Instance;
		foreach (Transform child in gameObject.transform) {
			switch (child.name) {
			case "storyButton":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("storyButtonContinue");
				child.GetComponent<GuiBehavior>().OnMouseClick += (o) => OnContinueButtonClicked();
				break;
			case "storyDiscoveryText":
				m_DiscoveryText = child.GetComponentInChildren<TextMesh>();
				break;
			case "storyMysteryText":
				m_MysteryText = child.GetComponentInChildren<TextMesh>();
				break;
			case "storyPhoto":
				m_Photo = child.GetComponent<SpriteRenderer>();
				break;
			}
		}
		setComponents(false);
	}
	
	void Update () 
	{
		
	}

	public void show(string triggerStory)
	{
		setComponents(true);

		// Needs at least two tokens: the portrait selector and the mystery key. A third token
		// replaces the default discovery key.
		string[] story = triggerStory.Split(' ');
		var victim = story[0];
		var mystery = story[1];
		var discovery = "storyMysteryUnlocked";
		if (story.Length == 3) 
		{
			discovery = story[2];
		}
		// Only this exact token selects m_Heads[0]; any other value uses m_Heads[1], so the list
		// needs two sprites.
		if (victim == "Jill") {
			m_Photo.sprite = m_Heads[0];	
		} else {
			m_Photo.sprite = m_Heads[1];
		}

		m_DiscoveryText.text = lang.GetText(discovery);
		Utils.SetText(m_MysteryText, lang.GetText(mystery), 500);
	}

	public void hide()
	{
		setComponents(false);
	}
	
	private void setComponents(bool activate)
	{
		var renderers = gameObject.transform.GetComponentsInChildren<Renderer>();
		for (int i=0; i<renderers.Length; ++i)
		{
			renderers[i].enabled = activate;
		}
		
		var colliders = gameObject.transform.GetComponentsInChildren<PolygonCollider2D >();
		for (int i=0; i<colliders.Length; ++i)
		{
			colliders[i].enabled = activate;
		}
	}
	
	private void OnContinueButtonClicked()
	{
		hide();
		IngameMenu.Instance.OnHiddenStoryMenu();
	}
}
