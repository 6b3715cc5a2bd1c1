/*
 * A stationary obstacle creature that idles until its fake-obstacle action finishes. It then plays
 * a one-shot particle effect and a disappear sound, counts an animal trophy, and removes itself.
 * Awake can mirror it horizontally through flipx and sets up its periodic ambient sound.
 */
using UnityEngine;

public class Snake : ObstacleCreature {

	public Object m_DestroyEffectPrefab;
	
	//Sound Effect
	public string SFXname = "g_snake";
	public string SFXdissapearing = "g_snake_disappear";
	protected Vector2 m_interval = new Vector2(15.0f,30.0f);
	protected float m_SoundVolume = 1.0f;


	private bool m_IsAlive;

	protected override void Awake() {
		base.Awake();
		DynamicFields dFields = this.GetComponent<DynamicFields>();
		if (dFields != null && dFields.HasField("flipx") && Utils.ToBool(dFields.GetValue("flipx"))) {
			// Sets the x scale to -1 outright rather than negating the current value.
			transform.localScale = new Vector3(-1,transform.localScale.y,transform.localScale.z);
		}
		m_FakeObstacle.FakeDead = true;
		m_ParentField = Field.FindNearest(this);
		m_IsAlive = true;
		IsAtHome = false;
		m_AttackMode = false;
		m_ActingRandomly = true;

		_sfx.SFX = SFXname;
		_sfx.Volume = m_SoundVolume;
		_sfx.Interval = m_interval;
	}

	public void Start() {
		ChangeVisibility(m_IsAlive);
		setAnimation("General","Idle",1f,Random.value,true);
	}

	public override string UniqueID {
		get {
			if(m_Home != null) return null;
			// Built from the current position; snakes with a home return null.
			return string.Format("{0}_{1}_{2}_creature", name, gameObject.transform.position.x, gameObject.transform.position.y);
		}
	}
	
	public override void StateContextNotFound() {
		if(m_Home != null) return;
		killYourself();
	}

	public override void OnFakeActionStarted()
	{
		m_ActingRandomly = false;
	}

	public override void OnFakeActionFinished()
	{
		// Death runs before the base finish handler, with the disappear sound played at the
		// snake's position in between.
		SwitchToDeath();
		Singleton<AudioManager>.Instance.PlayFX(SFXdissapearing, transform.position, m_SoundVolume );
		base.OnFakeActionFinished();
	}

	private void SwitchToDeath() {
		ParticleSystem psExplosion = (Instantiate(m_DestroyEffectPrefab, transform.position, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
		psExplosion.loop = false;
		StartCoroutine(Utils.PlayEffect(psExplosion, false));
		killYourself();
	}

	protected override void killYourself() {
		m_IsAlive = false;
		SaveData pd = Singleton<SaveManager>.Instance.ProfileData;
		pd.TrophyData.TrophyAnimalCount++;
		Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1);
		// Trophy levels unlock only when the counter lands exactly on 1, 50 or 150.
		switch (pd.TrophyData.TrophyAnimalCount)
		{
			case 1: 
				pd.UnlockTrophy("trophyRealAnimals", 1); 
				break;
			case 50: pd.UnlockTrophy("trophyRealAnimals", 2); break;
			case 150: pd.UnlockTrophy("trophyRealAnimals", 3); break;
		}
		base.killYourself();
	}
	
	/// <summary>
	/// Priority is 0 with no field or when dead, 1 when the field is unreachable, and 3 otherwise.
	/// </summary>
	public override int GetRaycastPriority() {
		if (m_ParentField == null) {
			// no parentfield, so no priority
			return 0;
		}
		if (!m_IsAlive) {
			return 0;
		}
		if (!m_ParentField.IsReachable) {
			return 1;
		}
		return 3;
	}
}
