/*
 * Implements a horizontal slider whose knob child moves between m_SliderCenterX minus and plus
 * half of m_SliderSizeX, with a value clamped to the range 0 to 1. Setting SettingName loads the
 * start value, from ProfileData, from GeneralData or from the current screen width for the
 * resolution slider. Dragging turns the mouse's world x into that value, and the resolution slider
 * snaps it to two or three stops. Ordinary sliders report every change through
 * UpdateButtonPosition. The resolution slider reports only on mouse release, and the VO slider
 * also plays a sample then.
 */
using System;
using System.Collections;
using UnityEngine;

public class SettingsSlider : MonoBehaviour 
{
	public float m_SliderSizeX;
	public float m_SliderCenterX;
	public bool m_ResolutionSlider;
	public bool m_VOSlider;
	private string m_SettingName;
	private float m_SliderValue;
	private float m_InvertLossyScaleX;

	public string SettingName {
		get { return m_SettingName; }
		set { 
			m_SettingName = value;
			// Ordinary sliders read a float property named by SettingName, trying ProfileData and
			// then GeneralData, with 0.7 as the fallback.
			if (!m_ResolutionSlider) {
				if (Utils.HasProperty (Singleton<SaveManager>.Instance.ProfileData, m_SettingName)) {
					m_SliderValue = (float)Utils.GetPropValue (Singleton<SaveManager>.Instance.ProfileData, m_SettingName);
				} else if (Utils.HasProperty (Singleton<SaveManager>.Instance.GeneralData, m_SettingName)) {
					m_SliderValue = (float)Utils.GetPropValue (Singleton<SaveManager>.Instance.GeneralData, m_SettingName);
				} else {
					m_SliderValue = .7f;
				}
			} else {
				// The resolution slider's start value comes from the screen width: up to 1024
				// gives 0, or 0.5 when fewer than two entries exist. Up to 1366 gives 0.5 with
				// three entries and 1 with two, and any other count leaves the value unchanged. Up
				// to 1920 gives 1. Any wider screen requests a fullscreen mode at the current
				// resolution and keeps the value.
				if (Screen.width <= SettingsMenu.LowWidth) {
					if (SettingsMenu.ResolutionList.Count < 2) {
						m_SliderValue = .5f;
					} else {
						m_SliderValue = 0f;
					}
				} else if (Screen.width <= SettingsMenu.LowWidescreen) {
					if (SettingsMenu.ResolutionList.Count == 3) {
						m_SliderValue = .5f;
					} else if (SettingsMenu.ResolutionList.Count == 2) {
						m_SliderValue = 1f;
					}
				} else if (Screen.width <= SettingsMenu.HighWidth) {
					m_SliderValue = 1f;
				} else {
					Singleton<ResolutionManager>.Instance.SetNewResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
				}
			}
			UpdateButtonPosition ();
		}
	}
	private Transform m_ButtonTransform;
	public float SliderValue {
		get { return m_SliderValue; }
		set { m_SliderValue = value; UpdateButtonPosition(); }
	}

	public delegate void SliderDelegate(float val);

	public SliderDelegate OnSliderChange;

	void Awake()
	{
		m_ButtonTransform = transform.FindChild ("profileMenuSettingsSliderBtn");
		// Cached so OnMouseDrag can turn world offsets into local ones by multiplying instead of
		// dividing. A zero x scale here would give infinity.
		m_InvertLossyScaleX = 1/transform.lossyScale.x;
	}

	void Start()
	{
		// With fewer than two resolutions, the Ignore Raycast layer keeps mouse events away from
		// this slider, and the knob is parked at the center.
		if (m_ResolutionSlider && SettingsMenu.ResolutionList.Count < 2) {
			gameObject.layer = LayerMask.NameToLayer ("Ignore Raycast");
			FrameAssist frameAssist = m_ButtonTransform.GetComponent<FrameAssist>();
			Vector3 buttonPosition = m_ButtonTransform.localPosition; 

			Vector3 newSliderPos = new Vector3 (.5f * m_SliderSizeX + m_SliderCenterX - m_SliderSizeX * .5f,
				                       buttonPosition.y, 
				                       0);
			m_ButtonTransform.localPosition = newSliderPos;
			frameAssist.Frame = 3;
		}
	}

	public void OnMouseDrag() 
	{
		float sliderPos = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		sliderPos -= transform.position.x; // substract object transform pos X
		sliderPos -= m_SliderCenterX; // substract slider center X
		sliderPos *= m_InvertLossyScaleX; // divide by object lossy scale X
		// Example: with m_SliderSizeX of 4 and a local offset of 1, the value is (1 + 2) / 4 =
		// 0.75. Values past either end are clamped later in UpdateButtonPosition.
		float sliderVal = (sliderPos + m_SliderSizeX * .5f) / m_SliderSizeX;
		if (sliderVal != m_SliderValue && !Singleton<AudioManager>.Instance.IsPlayingFX("gui_slider_move")) {
			Singleton<AudioManager>.Instance.PlayFX("gui_slider_move", transform, 1);
		}
		if (m_ResolutionSlider) {
			// Snapping: with three entries, 0.75 or more gives 1, 0.25 or more gives 0.5, and
			// anything lower gives 0. With two entries the cut is at 0.5, and the result is 1 or
			// 0.
			if (sliderVal >= 0.75f || (SettingsMenu.ResolutionList.Count == 2 && sliderVal >= .5f )) {
				sliderVal = 1f;
			} else if (sliderVal >= 0.25f && SettingsMenu.ResolutionList.Count == 3) {
				sliderVal = .5f;
			} else {
				sliderVal = 0f;
			}
		}
		m_SliderValue = sliderVal;
		UpdateButtonPosition ();
	}

	public void OnMouseUp() 
	{
		if (m_ResolutionSlider && OnSliderChange != null) {
			OnSliderChange (m_SliderValue);
		}
		if (m_VOSlider && OnSliderChange != null) {
			Singleton<AudioManager>.Instance.ClearVO(0f);
			StartCoroutine (PlayVOSample (.4f));
		}
	}

	private IEnumerator PlayVOSample(float time) 
	{
		Singleton<AudioManager>.Instance.ClearVO(0f);
		yield return StartCoroutine(Utils.WaitForRealSeconds (time));
		// The VO sample starts only after the wait; ClearVO before it stops any earlier sample
		// still playing.
		Singleton<AudioManager>.Instance.SetVO("030a", .2f, 1f);
	}

	/// <summary>
	/// Clamps the value, then places the knob at value * size + center - size / 2, so 0 is the left
	/// end and 1 is the right end. Ordinary sliders report every call here, including those from
	/// the SliderValue setter.
	/// </summary>
	private void UpdateButtonPosition() 
	{
		m_SliderValue = Mathf.Max(0, Mathf.Min(1, m_SliderValue));

		Vector3 pos = m_ButtonTransform.localPosition; 
		m_ButtonTransform.localPosition = new Vector3(m_SliderValue * m_SliderSizeX + m_SliderCenterX - m_SliderSizeX * .5f,
							   pos.y, 
							   0);
		 
		if (OnSliderChange != null && !m_ResolutionSlider) {
			OnSliderChange (m_SliderValue);
		}
	}
}
