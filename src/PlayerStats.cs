/*
 * Handles a player's survival stats, damage, HUD and feedback. For the local player only, Update
 * refreshes the health, hunger and thirst sliders, drives post-processing pulses and repeating
 * voice sounds, and then applies drowning, starvation or poor well-being damage or regenerates
 * health. Both survival damage and Damage drain bonus health before normal health. When health
 * runs out, a host notifies the other peers and kills the player, while a client sends the kill
 * message with SendP2P. Awake caches sibling components, and Start fetches scene singletons and
 * sets the voice parameter on the sound emitters.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using System;
using FMODUnity;
using Steamworks;
using System.Collections;

public class PlayerStats : Network_Entity
{
	public Stat_Bonus_Consumable stat_hunger;
	public Stat_Bonus_Consumable stat_thirst;
	public Stat_Health stat_BonusHealth;
	public Stat_Oxygen stat_oxygen;
	/// <summary>
	/// When set, a hit that would take health plus bonus health to 0 or below is cancelled, and the
	/// death-prevention buffs are applied instead.
	/// </summary>
	public bool hasDeathPrevention;
	[SerializeField]
	private ParticleSystem bloodParticles;
	[SerializeField]
	private float healthLostPerSecondDrowning = 1f;
	[SerializeField]
	private float healthLostPerSecondWellbeing = 1f;
	[SerializeField]
	private float healthLostPerSecondZeroed = 1f;
	[SerializeField]
	private TimerEventer updateUISliderTimer;
	[SerializeField]
	private SO_Buff deathPreventionTriggeredInvurnabilityBuff;
	[SerializeField]
	private SO_Buff deathPreventionTriggeredHealEffect;
	[SerializeField]
	private Interval_Float vignetteInterval;
	[SerializeField]
	private Interval_Float aberationInterval;
	[SerializeField]
	private Interval_Float saturationInterval;
	[SerializeField]
	private SO_ScreenEffect bloodSplatterSettings;
	[SerializeField]
	private SO_CameraShaker cameraShakeSettings;
	[SerializeField]
	private StudioEventEmitter eventEmitter_Damaged;
	[SerializeField]
	private StudioEventEmitter eventEmitter_Drowning;
	[SerializeField]
	private StudioEventEmitter eventEmitter_Thirsty;
	[SerializeField]
	private StudioEventEmitter eventEmitter_Hungry;
	[SerializeField]
	private StudioEventEmitter eventEmitter_LowBreath;
	/// <summary>
	/// Handles of the looping sound coroutines; null means that sound isn't running, which
	/// HandleSoundFeedback relies on to start each sound only once.
	/// </summary>
	private Coroutine coroutine_hungrySound;
	private Coroutine coroutine_thirstySound;
	private Coroutine coroutine_lowBreathSound;
	private Coroutine coroutine_drowningSound;
	[SerializeField]
	private float sineFrequency = 1f;
	private CanvasHelper canvas;
	private Network_Player playerNetwork;
	private PostProcessingProfile postEffects;
	private ScreenEffectManager screenEffectManager;
	private ArmorHandler armorHandler;
	/// <summary>
	/// Phase accumulator for the vignette and aberration pulse in HandleUIFeedback.
	/// </summary>
	private float sineTime;
	[SerializeField]
	private float soundIntervall = 3f;
	public Action OnDeath;

	public void SendOnDeath()
	{
		if (OnDeath != null) OnDeath();
	}

	protected override void Awake()
	{
		base.Awake();
		armorHandler = GetComponent<ArmorHandler>();
		playerNetwork = GetComponent<Network_Player>();
	}

	protected override void Start()
	{
		base.Start();
		canvas = ComponentManager<CanvasHelper>.Value;
		screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
		Settings settingsInstance = ComponentManager<Settings>.Value;
		if (settingsInstance != null)
		{
			postEffects = settingsInstance.graphicsBox.postEffects;
		}
		NetworkIDManager.AddNetworkID(this, typeof(Network_Entity));
		if(playerNetwork != null && playerNetwork.currentModel != null)
		{
			// The voice type enum is passed as its numeric value, while the hungry emitter is
			// fixed at 0 whatever the voice type.
			float character = (int)playerNetwork.currentModel.voiceType;
			eventEmitter_Damaged.SetParameter("character", character);
			eventEmitter_Drowning.SetParameter("character", character);
			eventEmitter_Thirsty.SetParameter("character", character);
			eventEmitter_LowBreath.SetParameter("character", character);

			eventEmitter_Hungry.SetParameter("character", 0f);
		}
	}

	protected override void Update()
	{
		base.Update();

		// Remote players get only the base update.
		if (!playerNetwork.IsLocalPlayer)
		{
			return;
		}

		if (updateUISliderTimer.DoUpdate(Time.deltaTime))
		{
			UpdateUISliders();
		}
		HandleUIFeedback();
		HandleSoundFeedback();

		// UI and sound feedback still run while dead, but survival damage and regeneration stop.
		if (IsDead)
		{
			return;
		}

		// Invulnerable game modes force good well-being and refresh the UI every frame, skipping
		// damage and regeneration.
		if(GameModeValueManager.IsPlayerInvurnerable)
		{
			Stat_WellBeing.Factor = WellBeing.Good;
			UpdateUISliders();
			HandleUIFeedback();
			return;
		}

		SetOxygenUI();
		
		float extraDamageToTake = 0;
		// Only the first matching case applies: no oxygen comes before zeroed hunger or thirst,
		// which comes before both being below well-being. Health regenerates only when none of
		// these apply and well-being isn't Bad.
		if (stat_oxygen.IsZero)
			extraDamageToTake += healthLostPerSecondDrowning * Time.deltaTime;
		else if (stat_hunger.Normal.IsZero || stat_thirst.Normal.IsZero)
			extraDamageToTake += healthLostPerSecondZeroed * Time.deltaTime;
		else if (!stat_thirst.Normal.MeetsWellBeing && !stat_hunger.Normal.MeetsWellBeing)
			extraDamageToTake += healthLostPerSecondWellbeing * Time.deltaTime;
		else if (Stat_WellBeing.Factor != WellBeing.Bad)
			stat_health.Regenerate();

		if(extraDamageToTake > 0)
		{
			float actualDamageTaken = extraDamageToTake;
			// Bonus health absorbs damage first: with 5 damage and 3 bonus, bonus drops by 3 and
			// health by 2.
			float availableBonusHealth = stat_BonusHealth.statTarget.Value;
			if(extraDamageToTake > 0 && availableBonusHealth > 0)
			{
				if(extraDamageToTake > availableBonusHealth)
				{
					stat_BonusHealth.Value -= availableBonusHealth;
					actualDamageTaken -= availableBonusHealth;
				}
				else
				{
					stat_BonusHealth.Value -= extraDamageToTake;
					actualDamageTaken = 0;
				}
			}
			if(actualDamageTaken > 0f)
			{

				stat_health.Value -= actualDamageTaken;
			}
		}

		// Survival damage can kill here as well as in Damage, so the same kill message is sent.
		if (IsDead)
		{
			Message_NetworkBehaviour msg = new Message_NetworkBehaviour(Messages.PlayerKilled, playerNetwork);
			if (Raft_Network.IsHost)
			{
				playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				playerNetwork.PlayerScript.Kill();
			}
			else
			{
				playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	public void Consume(Item_Base edibleItem)
	{
		// Looks the component up again if it hasn't been cached.
		if (playerNetwork == null)
		{
			playerNetwork = GetComponent<Network_Player>();
		}
		// Stat changes apply only for the local player, but the consume sound plays for everyone.
		if (playerNetwork.IsLocalPlayer)
		{
			ItemInstance_Consumeable itemInstanceConsumable = edibleItem.settings_consumeable;
			stat_hunger.Consume(itemInstanceConsumable.HungerYield, itemInstanceConsumable.BonusHungerYield, itemInstanceConsumable.IsRaw);
			// Thirst is skipped when the item gives none, and oxygen is only ever added here,
			// never reduced.
			if (itemInstanceConsumable.ThirstYield != 0)
			{
				stat_thirst.Consume(itemInstanceConsumable.ThirstYield, itemInstanceConsumable.BonusThirstYield, itemInstanceConsumable.IsRaw);
			}
			if (itemInstanceConsumable.OxygenYield > 0)
			{
				stat_oxygen.Value += itemInstanceConsumable.OxygenYield;
			}
		}
		
		string s = edibleItem.settings_consumeable.EventRef_ConsumeSound;
		if(!string.IsNullOrEmpty(s))
		{
			RuntimeManager.PlayOneShotAttached(s, gameObject);
		}
	}

	private void UpdateUISliders()
	{
		if (canvas == null)
		{
			canvas = ComponentManager<CanvasHelper>.Value;
		}
		if (canvas == null)
		{
			return;
		}
		if (stat_thirst == null)
		{
			return;
		}
		if (stat_health == null)
		{
			return;
		}
		if (stat_hunger == null)
		{
			return;
		}

		//Health
		canvas.healthSlider.SetValue(stat_health.NormalValue);
		// The target shows the health that buffs estimate will be lost: 20 estimated damage
		// against 100 max puts the target 0.2 below the current fill.
		canvas.healthSlider.SetTargetValue(stat_health.NormalValue - (buffManager.BuffResult.estimatedDamage / stat_health.Max));
		// Targets are synced to the current values, so survival damage and Damage read up-to-date
		// bonus health.
		stat_health.statTarget.Value = stat_health.Value;
		stat_BonusHealth.statTarget.Value = stat_BonusHealth.Value;
		// Health uses the simplified mode, where bonus counts one to one towards the overflow
		// check.
		HandleBonusSlider(canvas.healthSlider, canvas.bonusHealthSlider, canvas.bonusHealthBackground, stat_health, stat_BonusHealth, false, true);

		//hunger
		canvas.hungerSlider.SetValue(stat_hunger.Normal.NormalValue);
		canvas.hungerSlider.SetTargetValue(stat_hunger.Normal.statTarget.NormalValue);
		HandleBonusSlider(canvas.hungerSlider, canvas.bonusHungerSlider, canvas.bonusHungerBackground, stat_hunger.Normal, stat_hunger.Bonus, stat_hunger.bonusConsumable.Consuming, false);
	
		//thirst
		canvas.thirstSlider.SetValue(stat_thirst.Normal.NormalValue);
		canvas.thirstSlider.SetTargetValue(stat_thirst.Normal.statTarget.NormalValue);
		HandleBonusSlider(canvas.thirstSlider, canvas.bonusThirstSlider, canvas.bonusThirstBackground, stat_thirst.Normal, stat_thirst.Bonus, stat_thirst.bonusConsumable.Consuming, false);
	}

	private void HandleBonusSlider(UISlider_Stat normalSlider, UISlider_Stat bonusSlider, GameObject bonusUIBackground, Stat_Target normal, Stat_Target bonus, bool forceShowBonusSlider, bool simplified)
	{
		float healthSize = normalSlider.sliderTransform.sizeDelta.x;
		// Width ratio of the bonus bar to the normal bar; in the non-simplified mode, a bonus bar
		// half as wide counts its value at half.
		float factor = bonusSlider.sliderTransform.sizeDelta.x / healthSize;
		float bonusValue = 0;
		if(simplified)
		{
			bonusValue = normal.statTarget.Value + bonus.statTarget.Value;
		}
		else
		{
			bonusValue = normal.statTarget.Value + (bonus.statTarget.Value * factor);
		}

		// The background appears once normal plus weighted bonus exceeds the normal maximum, for
		// example 90 normal and 20 bonus with factor 1 against a max of 100.
		bool showBackground = bonusValue > normal.Max;
		if (bonusUIBackground.activeSelf != showBackground)
		{
			bonusUIBackground.SetActive(showBackground);
		}

		// Hunger and thirst keep their bonus bar visible while a bonus item is being consumed,
		// even when the bonus is 0.
		bool showBonusSlider = bonus.Value > 0 || forceShowBonusSlider;
		if (bonusSlider.gameObject.activeSelf != showBonusSlider)
		{
			bonusSlider.gameObject.SetActive(showBonusSlider);
		}
		if(showBonusSlider)
		{
			bonusSlider.SetValue(bonus.NormalValue);
			bonusSlider.SetTargetValue(bonus.statTarget.NormalValue);

		}
	}

	private void HandleUIFeedback()
	{
		if(postEffects == null)
		{
			return;
		}
		if(stat_thirst == null)
		{
			return;
		}
		if(stat_hunger == null)
		{
			return;
		}
		if(stat_health == null)
		{
			return;
		}

		// Thirst, hunger or health falling below well-being is enough to start the pulse.
		bool doUIFeedback = !stat_thirst.Normal.MeetsWellBeing || !stat_hunger.Normal.MeetsWellBeing || !stat_health.MeetsWellBeing;

		VignetteModel.Settings vignette = postEffects.vignette.settings;
		ChromaticAberrationModel.Settings chromaticAberation = postEffects.chromaticAberration.settings;
		ColorGradingModel.Settings colorGrading = postEffects.colorGrading.settings;
		// The sine's range of -1 to 1 is mapped onto each effect's interval, so the effects pulse
		// at sineFrequency.
		float sineVal = Mathf.Sin(sineTime * sineFrequency);
		if (doUIFeedback)
		{
			sineTime += Time.deltaTime;
			postEffects.vignette.enabled = true;
			postEffects.chromaticAberration.enabled = true;
			vignette.intensity = Helper.MapValue(-1f, 1f, sineVal, vignetteInterval.minValue, vignetteInterval.maxValue);
			chromaticAberation.intensity = Helper.MapValue(-1f, 1f, sineVal, aberationInterval.minValue, aberationInterval.maxValue);
		}
		else
		{
			// The phase keeps running until the sine is near its low point, so the next pulse
			// starts from the minimum of each interval.
			if(sineVal > -0.98f)
			{
				sineTime += Time.deltaTime;
			}
			// Both effects decay towards 0 and are switched off once they drop below 0.05.
			vignette.intensity = Mathf.Lerp(vignette.intensity, 0, Time.deltaTime);
			chromaticAberation.intensity = Mathf.Lerp(chromaticAberation.intensity, 0, Time.deltaTime);
			if (vignette.intensity < 0.05f)
			{
				vignette.intensity = 0f;
				postEffects.vignette.enabled = false;
			}
			if (chromaticAberation.intensity < 0.05f)
			{
				chromaticAberation.intensity = 0f;
				postEffects.chromaticAberration.enabled = false;
			}
		}
		if(!stat_health.MeetsWellBeing)
		{
			// Saturation is driven by the inverted sine, so it is lowest when the vignette is
			// strongest.
			colorGrading.basic.saturation = Helper.MapValue(-1f, 1f, sineVal * -1f, saturationInterval.minValue, saturationInterval.maxValue);
		}
		else
		{
			// Eases back to full saturation.
			colorGrading.basic.saturation = Mathf.Lerp(colorGrading.basic.saturation, 1f, Time.deltaTime);		
		}
		// The edited settings are written back to the profile at the end.
		postEffects.vignette.settings = vignette;
		postEffects.chromaticAberration.settings = chromaticAberation;
		postEffects.colorGrading.settings = colorGrading;
	}

	private void HandleSoundFeedback()
	{
		// On death, every looping sound is stopped and its handle cleared.
		if(playerNetwork.PlayerScript.IsDead)
		{
			if(coroutine_thirstySound != null)
			{
				StopCoroutine(coroutine_thirstySound);
				coroutine_thirstySound = null;
			}
			if (coroutine_hungrySound != null)
			{
				StopCoroutine(coroutine_hungrySound);
				coroutine_hungrySound = null;
			}
			if (coroutine_lowBreathSound != null)
			{
				StopCoroutine(coroutine_lowBreathSound);
				coroutine_lowBreathSound = null;
			}
			if (coroutine_drowningSound != null)
			{
				StopCoroutine(coroutine_drowningSound);
				coroutine_drowningSound = null;
			}
			return;
		}

		if (!stat_thirst.Normal.MeetsWellBeing)
		{
			if (coroutine_thirstySound == null)
			{
				coroutine_thirstySound = StartCoroutine(PlaySoundOnInterval(eventEmitter_Thirsty));
			}
		}
		else
		{
			if (coroutine_thirstySound!= null)
			{
				StopCoroutine(coroutine_thirstySound);
				coroutine_thirstySound = null;
			}
		}
		if (!stat_hunger.Normal.MeetsWellBeing)
		{
			if (coroutine_hungrySound == null)
			{
				coroutine_hungrySound = StartCoroutine(PlaySoundOnInterval(eventEmitter_Hungry));
			}
		}
		else
		{
			if (coroutine_hungrySound != null)
			{
				StopCoroutine(coroutine_hungrySound);
				coroutine_hungrySound = null;
			}
		}
		// Empty oxygen plays the drowning sound instead of low breath, low oxygen plays low breath
		// instead, and normal oxygen stops both.
		if(stat_oxygen.NormalValue == 0)
		{
			if (coroutine_lowBreathSound != null)
			{
				StopCoroutine(coroutine_lowBreathSound);
				coroutine_lowBreathSound = null;
			}
			if (coroutine_drowningSound == null)
			{
				coroutine_drowningSound = StartCoroutine(PlaySoundOnInterval(eventEmitter_Drowning));
			}
		}
		else if (!stat_oxygen.MeetsWellBeing)
		{

			if (coroutine_drowningSound != null)
			{
				StopCoroutine(coroutine_drowningSound);
				coroutine_drowningSound = null;
			}
			if (coroutine_lowBreathSound == null)
			{
				coroutine_lowBreathSound = StartCoroutine(PlaySoundOnInterval(eventEmitter_LowBreath));
			}
		}
		else
		{
			if (coroutine_lowBreathSound != null) {
				StopCoroutine(coroutine_lowBreathSound);
				coroutine_lowBreathSound = null;
			}
			if (coroutine_drowningSound != null) {
				StopCoroutine(coroutine_drowningSound);
				coroutine_drowningSound = null;
			}
		}
	}

	private void SetOxygenUI()
	{
		float oxygenFactor = stat_oxygen.NormalValue;
		if(canvas != null)
		{
			canvas.SetFatigueSlider(oxygenFactor);
		}
	}

	public override void Damage(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType, SO_Buff buffAsset = null)
	{
		// Invulnerable game modes make the local player ignore damage entirely, before any buff or
		// sound handling.
		if (playerNetwork.IsLocalPlayer && GameModeValueManager.IsPlayerInvurnerable)
		{
			return;
		}
		// While invulnerable, any damage other than exactly 999999 becomes 0 but still passes
		// through the rest of the method.
		if (damage != 999999f && IsInvurnerable) damage = 0f;
		// Death prevention checks health plus bonus: 10 health, 5 bonus and 15 damage triggers it,
		// and the hit is discarded.
		if (hasDeathPrevention && (stat_health.Value + stat_BonusHealth.statTarget.Value) - damage <= 0f)
		{
			buffManager.RemoveBuffDuration(BuffType.DeathPrevention);
			buffManager.AddBuff(deathPreventionTriggeredInvurnabilityBuff);
			buffManager.AddBuff(deathPreventionTriggeredHealEffect);
			return;
		}
        if (damageInflictorEntityType == EntityType.Enemy || damageInflictorEntityType == EntityType.Player)
        {
            if (armorHandler != null)
            {
				float dmgReduction = armorHandler.DamageReduction;
                if (dmgReduction != 0)
                {
                    // Armor applies only to enemy and player hits and rounds down, so 25 damage
                    // with 0.3 reduction gives 17.
                    damage = Mathf.FloorToInt(damage * (1f - dmgReduction));
                }
            }
		}

		//bonus health
		float actualDamageTaken = damage;
		float availableBonusHealth = stat_BonusHealth.statTarget.Value;
		// Same absorption as in Update, applied after armor.
		if (damage > 0 && availableBonusHealth > 0)
		{
			if (damage > availableBonusHealth)
			{
				stat_BonusHealth.Value -= availableBonusHealth;
				actualDamageTaken -= availableBonusHealth;
			}
			else
			{
				stat_BonusHealth.Value -= damage;
				actualDamageTaken = 0;
			}
		}

		base.Damage(actualDamageTaken, hitPoint, hitNormal, damageInflictorEntityType, buffAsset);
		// This uses the damage before absorption, so a hit fully soaked by bonus health still
		// plays the hurt sound.
		if (!IsDead && damage > 0)
		{
			eventEmitter_Damaged.Play();
		}
		if (playerNetwork.IsLocalPlayer)
		{

			if (playerNetwork.NoteBookUI != null && playerNetwork.NoteBookUI.isDisplayed && damage > 0)
			{
				// Closes an open notebook only when the hit actually deals damage.
				playerNetwork.NoteBookUI.ToggleBookActivity();
			}

			if(damageInflictorEntityType == EntityType.Enemy ||
				damageInflictorEntityType == EntityType.FallDamage ||
				damageInflictorEntityType == EntityType.Environment)
			{
				screenEffectManager.ShakeCamera(cameraShakeSettings);
			}
			if (IsDead)
			{
				// Forces the slider to empty on death, labelled with the remaining health to one
				// decimal place.
				canvas.healthSlider.SetValue(0f, stat_health.Value.ToString("F1"));
				Message_NetworkBehaviour killMsg = new Message_NetworkBehaviour(Messages.PlayerKilled, playerNetwork);
				if (Raft_Network.IsHost)
				{
					playerNetwork.Network.RPC(killMsg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					playerNetwork.PlayerScript.Kill();
				}
				else
				{
					playerNetwork.SendP2P(killMsg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
		if (damage > 0)
		{
			if (damageInflictorEntityType == EntityType.Player || damageInflictorEntityType == EntityType.Enemy)
			{
				// The local player sees a flinch and a blood overlay, while others see blood
				// particles at the hit point, aimed along the hit normal.
				if (playerNetwork.IsLocalPlayer)
				{
					playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_DamageLight, false);
					screenEffectManager.screenImage_Blood.Enable(this, bloodSplatterSettings);
				}
				else
				{
					bloodParticles.transform.position = hitPoint;
					bloodParticles.transform.rotation = Quaternion.LookRotation(hitNormal);
					bloodParticles.Play();
				}
			}
		}
	}

	/// <summary>
	/// Plays after each soundIntervall wait, so the first sound comes one interval after starting,
	/// and it repeats until stopped.
	/// </summary>
	private IEnumerator PlaySoundOnInterval(StudioEventEmitter emitter)
	{
		while(true)
		{
			yield return new WaitForSeconds(soundIntervall);
			emitter.Play();
		}
	}

	/// <summary>
	/// Buffs are cleared only while the player script reports death.
	/// </summary>
	protected override bool ShouldClearBuffs()
	{
		if (playerNetwork.PlayerScript.IsDead)
		{
			return true;
		}
		return false;
	}
}
