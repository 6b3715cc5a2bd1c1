/*
 * A clickable sprite button. It switches FrameAssist frames between normal, hover, pressed and
 * disabled as the OnSorted mouse methods are called, plays hover and click sounds unless set to
 * silent, and forwards click, enter and exit to optional delegates. The component's `enabled` flag
 * doubles as the clickable state, so every mouse method does nothing while it is false. Awake
 * caches the FrameAssist and fills the child TextMesh with localized text looked up by the
 * GameObject's name, so it must run before any frame or label use.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent (typeof (FrameAssist))]
public class GuiBehavior : MonoBehaviour, ILocalizable {
	
	public delegate void MouseDelegate(GuiBehavior btn);
	
	protected FrameAssist Frames;
	public MouseDelegate OnMouseClick;
	public MouseDelegate OnMouseEnter;
	public MouseDelegate OnMouseExit;
	public int FrameNormal;
	public int FrameMouseOver = 1;
	public int FrameMouseClick = 2;
	public int FrameDisabled = 3;
	[SerializeField] private SoundMode m_SoundMode;
	public bool m_CanBeClicked = true;
	
	public int CurrentFrame	{
		get { return Frames.Frame; }
		set { Frames.Frame = value; }
	}
	
	/// <summary>
	/// Write-only. It gives all four states the same frame so the button looks identical in every
	/// state, and shows that frame at once if Awake has already cached Frames.
	/// </summary>
	public int FrameGlobal {
		set {
			FrameNormal = value;
			FrameMouseOver = value;
			FrameMouseClick = value;
			FrameDisabled = value;
			if (Frames != null) {
				Frames.Frame = FrameNormal;
			}
		}
	}
	
	public bool IsMouseOver { get; private set; }
	
	/// <summary>
	/// Clickability is the component's enabled flag itself. Setting it also swaps between the
	/// normal and disabled frames.
	/// </summary>
	public virtual bool Clickable {

		get { return enabled; }

		set { 
			enabled = value;
			if (Frames != null) {
				Frames.Frame = enabled ? FrameNormal : FrameDisabled;
			}
		}
	}
	
	/// <summary>
	/// Looked up on every access rather than cached, and null when no child has a TextMesh.
	/// </summary>
	public TextMesh Label {
		get {
			return GetComponentInChildren<TextMesh>();
		}
	}

	public TMPro.TextMeshPro TMProLabel
	{
		get
		{
			return GetComponentInChildren<TMPro.TextMeshPro>();
		}
	}

	public virtual void Awake() {
		Frames = GetComponent<FrameAssist>();
		
		string txt = Singleton<LangManager>.Instance.GetTextOrNull(gameObject.name);
		if (!string.IsNullOrEmpty(txt) && Label != null) {
			Label.text = txt;
		}
		
		if (Frames != null) {
			Frames.Frame = FrameNormal;
		}
		IsMouseOver = false;
	}
	
	public virtual void OnSortedMouseUpAsButton() {
		if (!enabled) { return;	}
		// Unlike a disabled component, m_CanBeClicked blocks only the click; hover and press
		// frames still change.
		if (!m_CanBeClicked) { return; }
		if (m_SoundMode == SoundMode.Normal) {
			Singleton<AudioManager>.Instance.PlayFX("gui_button_click", transform, 1f);
		}
		if (OnMouseClick != null) {
			OnMouseClick(this);
		}

		// The click handler may deactivate this button. The hover flag and frame are reset here so
		// that it does not reappear still showing the hover state.
		if (!gameObject.activeInHierarchy) {
			IsMouseOver = false;
			if (Frames != null) {
				Frames.Frame = FrameNormal;
			}
		}
	}
	
	public virtual void OnSortedMouseEnter() {
		if (!enabled) { return; }

		IsMouseOver = true;
		if (m_SoundMode == SoundMode.Normal) {
			Singleton<AudioManager>.Instance.PlayFX("gui_button_hover", transform, 1f);
		}
		if (Frames != null) {
			Frames.Frame = FrameMouseOver;
		}
		if (OnMouseEnter != null) {
			OnMouseEnter(this);
		}
	}
	
	public virtual void OnSortedMouseExit() {
		if (!enabled) { return; }

		IsMouseOver = false;
		if (Frames != null) {
			Frames.Frame = FrameNormal;
		}
		if (OnMouseExit != null) {
			OnMouseExit(this);
		}
	}
	
	public virtual void OnSortedMouseDown() {
		if (!enabled) { return; }

		if (Frames != null) {
			Frames.Frame = FrameMouseClick;
		}
	}
	
	public void OnSortedMouseUp() {
		if (!enabled) { return; }

		if (Frames != null) {
			// On release, the frame goes back to hover if the pointer is still over the button,
			// otherwise to normal.
			if (IsMouseOver) {
				Frames.Frame = FrameMouseOver;
			} else {
				Frames.Frame = FrameNormal;
			}
		}
	}
	
	public GameObject FindChild(string name) {
		foreach (Transform trans in transform) {
			if (trans.name == name) {
				return trans.gameObject;
			}
		}
		return null;
	}
	
	public virtual void Localize() {}

	private enum SoundMode
	{
		Normal = 0,
		Silent = 1
	}
}
