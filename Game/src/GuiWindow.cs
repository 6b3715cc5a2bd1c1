/*
 * Base class for fading dialog windows. Awake localizes every ILocalizable found through
 * InterfaceHelper, hides the window at once, and wires the optional OK and Cancel buttons to
 * overridable handlers that by default just hide it. Show and Hide fade the whole object when a
 * fade time is set, and they switch its colliders so that input follows visibility.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiWindow : MonoBehaviour {
	protected IList<ILocalizable> m_LocalizableObjects;
	
	[SerializeField]
	[Header("Default Buttons")]
	protected GuiBehavior m_ButtonOk;
	[SerializeField]
	protected GuiBehavior m_ButtonCancel;
	
	[Header("Animation")]
	[SerializeField]
	protected float m_FadeInTime;
	
	[SerializeField]
	protected float m_FadeOutTime;
	
	protected IList<ILocalizable> LocalizableObjects {
		get { return m_LocalizableObjects; }
		set { m_LocalizableObjects = value; }
	}

	private bool m_IsVisible = false;
	public bool IsVisible {
		get { return m_IsVisible; }
	}
	
	private bool m_IsInputEnabled;
	public bool IsInputEnabled {
		get { return m_IsInputEnabled; }
	}
	

	public virtual void Awake() {
		Initialize();
		SetupButtonActions();
	}
	
	
	/// <summary>
	/// Assignment replaces any existing click handler on these buttons; subclasses that override
	/// this method can rewire them.
	/// </summary>
	public virtual void SetupButtonActions() {
		if (m_ButtonOk != null) {
			m_ButtonOk.OnMouseClick = delegate {
				OnOkButtonClicked();
			};
		}

		if (m_ButtonCancel != null) {
			m_ButtonCancel.OnMouseClick = delegate {
				OnCancelButtonClicked();
			};
		}
	}

	void Initialize() {
		LocalizableObjects = InterfaceHelper.FindObjects<ILocalizable>(false);
		LocalizeAll();
		
		ShowComponents(false);
	}


	public virtual void Show() {
		ShowComponents(true);
		
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}
	

	public virtual void Hide() {
		ShowComponents(false);

		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
	}

	/// <summary>
	/// A fade time of 0 or less sets the opacity instantly. Colliders are switched at once even
	/// while a fade runs, so a closing window stops taking clicks as soon as it starts to fade out.
	/// </summary>
	protected void ShowComponents(bool show) {
		if (show) {
			if (m_FadeInTime > 0.0f) {
				Utils.LeanFadeTo(gameObject, 1.0f, m_FadeInTime, true, true);
			}
			else {
				Utils.SetOpacity(gameObject, 1.0f, true);
			}
		}
		else {
			if (m_FadeOutTime > 0.0f) {
				Utils.LeanFadeTo(gameObject, 0.0f, m_FadeOutTime, true, true);
			}
			else {
				Utils.SetOpacity(gameObject, 0.0f, true);
			}
		}
		
		EnableComponents(show);
		
		m_IsVisible = show;
	}
	
	public void EnableComponents(bool enable) {
		Collider2D[] components = gameObject.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D component in components) {
			component.enabled = enable;
		}

		m_IsInputEnabled = enable;
	}
	
	public virtual void OnOkButtonClicked() {
		Hide();
	}
	
	public virtual void OnCancelButtonClicked() {
		Hide();
	}

	private void LocalizeAll() {
		foreach (ILocalizable item in LocalizableObjects) {
			item.Localize();
		}
	}
}
