/*
 * Builds small host-side scenes from plain GameObjects and checks raft blocks against them: motor
 * wheel, steering wheel, radio, sign, bee hive and scarecrow. Each test starts with Engine.Fresh
 * and HostPlayer, wires private fields through Set, activates the object and then calls
 * OnFinishedPlacement. It drives behaviour by faking button presses or by passing hand-built
 * network messages to Deserialize, and lets time pass with Host.RunFrames. HostPlayer and Guest
 * are internal static, and the later test classes import them with using static.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;

// Raft steering and motors, radio, signs, snowmobile, buttons, bee hive and scarecrow, run as the host.
public class BuildingRaft3Tests
{
	/// <summary>
	/// Turns on host mode before any component exists, then creates a NetworkIDManager and a player
	/// owning a Raft_Network. Both are published in the static ComponentManager slots, where the
	/// other components look them up.
	/// </summary>
	internal static Network_Player HostPlayer()
	{
		SetHost(true);
		new GameObject("NetworkManagers").AddComponent<NetworkIDManager>();
		Network_Player player = new GameObject("Player").AddComponent<Network_Player>();
		player.Network = SceneFile.Root("Network").AddComponent<Raft_Network>();
		ComponentManager<Network_Player>.Value = player;
		ComponentManager<Raft_Network>.Value = player.Network;
		return player;
	}

	// A drifting raft in a new game, with its weight and the scene's velocity manager reset for a new scene.
	static Rigidbody DriftingRaft()
	{
		// Marks the session as a new game and clears GameModeValueManager's static isSetup flag so
		// that it sets up again in this scene.
		GameManager.IsInNewGame = true;
		Set(typeof(GameModeValueManager), "isSetup", false);
		// Registers empty game mode assets under both the Normal and Easy paths, so that a load by
		// either path finds an asset.
		Host.RegisterAsset("GameModeSO/Normal", ScriptableObject.CreateInstance<SO_GameModeValue>());
		Host.RegisterAsset("GameModeSO/Easy", ScriptableObject.CreateInstance<SO_GameModeValue>());
		// Clears the static sail list so that sails from an earlier test don't act on this raft.
		Sail.AllSails.Clear();
		// Initializes the velocity manager with the Start_Initialize scene event, as a scene load
		// would.
		new GameObject("Managers").AddComponent<RaftVelocityManager>().OnSceneEvent(SceneEvent.Start_Initialize);
		GameObject go = SceneFile.Root("Raft");
		Raft raft = go.AddComponent<Raft>();
		Rigidbody body = go.AddComponent<Rigidbody>();
		go.AddComponent<RaftBounds>();
		go.AddComponent<RaftWeightManager>();
		Set(raft, "body", body);
		Set(raft, "eventEmitter_idle", SceneFile.Child(go, "Idle").AddComponent<FMODUnity.StudioEventEmitter>());
		// Activated only after body and idle emitter are set, so the raft's startup code sees
		// them.
		go.SetActive(true);
		return body;
	}

	/// <summary>
	/// Each call adds another emitter, so one GameObject can hold several independent emitters.
	/// </summary>
	static FMODUnity.StudioEventEmitter Emitter(GameObject go)
	{
		return go.AddComponent<FMODUnity.StudioEventEmitter>();
	}

	/// <summary>
	/// The wheel is yawed 90 degrees, so its push shows on x while the raft's own drift shows on z,
	/// and the assertions can tell the two apart.
	/// </summary>
	[Fact]
	public void MotorWheelPushesRaftItsWayWhileFuelLastsAndInverts()
	{
		Engine.Fresh();
		HostPlayer();
		Rigidbody body = DriftingRaft();
		GameObject go = SceneFile.Root("MotorWheel");
		go.transform.eulerAngles = new Vector3(0f, 90f, 0f);
		MotorWheel motor = go.AddComponent<MotorWheel>();
		motor.FuelTank = SceneFile.Child(go, "Tank").AddComponent<MotorwheelFuelTank>();
		InteractionMotorWheelPowerButton power = SceneFile.Child(go, "Power").AddComponent<InteractionMotorWheelPowerButton>();
		BlockButton direction = SceneFile.Child(go, "Direction").AddComponent<BlockButton>();
		Set(motor, "button_EngineOnOff", power);
		Set(motor, "button_ChangeDirection", direction);
		Set(motor, "motorWheel", SceneFile.Child(go, "Wheel").transform);
		Set(motor, "waterParticles", new ParticleSystem[0]);
		Set(motor, "timePerFuel", 1f);
		foreach (string sound in new[] { "eventEmitter_boiler", "eventEmitter_engine", "eventEmitter_waterWheel" })
		{
			Set(motor, sound, new StudioEventEmitterSustain { eventEmitter = Emitter(go) });
		}
		go.SetActive(true);
		go.AddComponent<Block>().OnFinishedPlacement();

		// Switching on with an empty tank gives no push.
		power.ButtonPress_Fake();
		Host.RunFrames(50);
		Assert.Equal(0f, body.velocity.x, 3);
		// Two units of fuel at timePerFuel 1 give the motor a limited run.
		motor.FuelTank.ModifyTank(null, 2f);
		Host.RunFrames(1);
		// Velocity is zeroed before each measured stretch, so each assertion sees only what the
		// motor did in that stretch.
		body.velocity = Vector3.zero;
		Host.RunFrames(50);
		Assert.True(body.velocity.x > 0f);
		// While the motor runs, the raft's z drift reads as zero.
		Assert.Equal(0f, body.velocity.z, 3);

		// The direction button reverses the push from +x to -x.
		direction.ButtonPress_Fake();
		body.velocity = Vector3.zero;
		Host.RunFrames(25);
		Assert.True(body.velocity.x < 0f);

		// Burnt out: the raft drifts forward again.
		Host.RunFrames(50);
		// 126 frames have run since fueling, and the tank is now empty.
		Assert.Equal(0f, motor.FuelTank.CurrentTankAmount);
		body.velocity = Vector3.zero;
		Host.RunFrames(25);
		// With the motor out, x falls back to zero and the z drift returns.
		Assert.Equal(0f, body.velocity.x, 3);
		Assert.True(body.velocity.z > 0f);
	}

	[Fact]
	public void SteeringWheelBuildsRudderToWaterAndTurnsRaftWithinItsLimit()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		Rigidbody body = DriftingRaft();
		GameObject prefabs = SceneFile.Root("Prefabs");
		GameObject go = SceneFile.Root("SteeringWheel");
		// The wheel sits at y 4.84, and the rudder is built down from it on placement.
		go.transform.localPosition = new Vector3(0f, 4.84f, 0f);
		SteeringWheel wheel = go.AddComponent<SteeringWheel>();
		SteeringWheelRudderAttachment rudder = go.AddComponent<SteeringWheelRudderAttachment>();
		rudder.rudderAttachmentPipeParent = SceneFile.Child(go, "Pipes").transform;
		rudder.rudderPipePrefab = SceneFile.Child(prefabs, "Pipe");
		rudder.rudderHalfPipePrefab = SceneFile.Child(prefabs, "HalfPipe");
		rudder.rudderPrefab = SceneFile.Child(prefabs, "Rudder");
		wheel.rudderAttachment = rudder;
		wheel.rudderPipeCollider = go.AddComponent<BoxCollider>();
		wheel.smallerWheelCog = SceneFile.Child(go, "Cog").transform;
		Set(wheel, "rotationTransform", SceneFile.Child(go, "Wheel").transform);
		go.SetActive(true);
		go.AddComponent<Block>().OnFinishedPlacement();
		// Three pipe pieces are built. The last one is at local y -4.94, so from 4.84 it reaches
		// about -0.1, just below zero.
		Assert.Equal(3, rudder.rudderAttachmentPipeParent.childCount);
		Assert.Equal(-4.94f, rudder.rudderAttachmentPipeParent.GetChild(2).localPosition.y, 3);

		NetworkIDManager ids = host.Network.NetworkIDManager;
		// A rotate request of 200 is clamped to a target of 80, and -400 is later clamped to -80.
		wheel.Deserialize(new Message_SteeringWheel_Rotate(Messages.SteeringWheelRotate, ids, wheel.ObjectIndex, 200f), CSteamID.Nil);
		Assert.Equal(80f, wheel.targetLocalEulerZ);
		Host.RunFrames(20);
		// A positive wheel target turns the raft with positive yaw.
		Assert.True(body.angularVelocity.y > 0f);
		wheel.Deserialize(new Message_SteeringWheel_Rotate(Messages.SteeringWheelRotate, ids, wheel.ObjectIndex, -400f), CSteamID.Nil);
		Assert.Equal(-80f, wheel.targetLocalEulerZ);

		// Let go inside the dead zone, the wheel centres itself.
		wheel.Deserialize(new Message_SteeringWheel_Rotate(Messages.SteeringWheelRotate, ids, wheel.ObjectIndex, 85f), CSteamID.Nil);
		// 300 frames give the wheel time to ease back to zero.
		Host.RunFrames(300);
		Assert.Equal(0f, wheel.targetLocalEulerZ);
		Assert.Equal(0f, wheel.SteeringRotation);
	}

	internal static Network_Player Guest(Network_Player host)
	{
		Network_Player guest = new GameObject("Guest").AddComponent<Network_Player>();
		// The guest gets a fixed Steam ID and is added to remoteUsers, so the host resolves
		// messages carrying that ID to this player.
		guest.steamID = new CSteamID(76561198000000007UL);
		host.Network.remoteUsers.Add(guest.steamID, guest);
		return guest;
	}

	[Fact]
	public void RadioTakesACassetteAndResumesItWhereItWasTurnedOff()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		Network_Player guest = Guest(host);
		Item_Base cassette = ScriptableObject.CreateInstance<Item_Base>();
		cassette.UniqueIndex = 600;
		GameObject go = SceneFile.Root("Radio");
		RadioPlayer radio = go.AddComponent<RadioPlayer>();
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		// A material with a null shader is enough to carry the _EMISSION keyword that the radio
		// turns on and off.
		renderer.sharedMaterial = new Material((Shader)null);
		FMODUnity.StudioEventEmitter station = Emitter(go);
		FMODUnity.StudioEventEmitter tape = Emitter(go);
		station.Event = "event:/Radio";
		tape.Event = "event:/Cassette";
		Set(radio, "renderer", renderer);
		Set(radio, "animator", go.AddComponent<Animator>());
		Set(radio, "eventEmitter_radioOn", station);
		Set(radio, "cassetteButton", SceneFile.Child(go, "Button").AddComponent<InteractableButton_Networked>());
		// The button integer 1 in the press below matches this connection's cassetteIndex, so the
		// press selects this cassette and its emitter.
		Set(radio, "cassetteConnections", new[] { new RadioPlayer.CassetteConnection { cassetteIndex = 1, itemBase = cassette, cassetteEmitter = tape } });
		go.SetActive(true);
		go.AddComponent<Block>().OnFinishedPlacement();
		// Once placed, the radio plays the station and lights its emission.
		Assert.True(station.IsPlaying() && renderer.material.IsKeywordEnabled("_EMISSION"));

		NetworkIDManager ids = host.Network.NetworkIDManager;
		Message_InteractableButtonPress_Integer press = new Message_InteractableButtonPress_Integer(ids, radio.ObjectIndex, 0, guest, 1);
		// The press comes from the guest's ID, and Deserialize reports that it handled it.
		Assert.True(radio.Deserialize(press, guest.steamID));
		Assert.Equal(1, radio.CassetteIndex);
		Assert.True(tape.IsPlaying());
		Host.RunFrames(100);

		Message_RadioPlayer_Toggle toggle = new Message_RadioPlayer_Toggle(Messages.Radio_Toggle, ids, radio.ObjectIndex, 0);
		radio.Deserialize(toggle, guest.steamID);
		// Toggling off stops the tape and clears the emission.
		Assert.False(tape.IsPlaying() || renderer.material.IsKeywordEnabled("_EMISSION"));
		Host.RunFrames(100);
		radio.Deserialize(toggle, guest.steamID);
		int position;
		tape.instance.getTimelinePosition(out position);
		// FMOD timeline positions are in milliseconds. About 2000 ms matches the 100 frames played
		// before the toggle, so the 100 frames spent off did not advance the tape.
		Assert.InRange(position, 1900, 2100);

		// The same press again ejects the cassette, and the station plays again.
		Assert.True(radio.Deserialize(press, guest.steamID));
		Assert.False(radio.HasCassette || tape.IsPlaying());
		Assert.True(station.IsPlaying());
	}

	[Fact]
	public void SignKeepsLinesToItsLimitsAndAnAbortedEditRestoresTheText()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		// The host needs a PersonController and a CarryingComponent, because ending a sign edit
		// frees the player's movement.
		host.gameObject.AddComponent<PersonController>();
		SceneFile.Child(host.gameObject, "Carry").AddComponent<CarryingComponent>();
		Set(host, "controller", host.GetComponent<PersonController>());
		Set(host, "carryingComponent", host.GetComponentInChildren<CarryingComponent>());
		CanvasHelper canvas = new GameObject("Canvas").AddComponent<CanvasHelper>();
		ComponentManager<CanvasHelper>.Value = canvas;
		GameObject writer = SceneFile.Root("TextWriter");
		TextWriterManager manager = writer.AddComponent<TextWriterManager>();
		InputField input = writer.AddComponent<InputField>();
		input.lineType = InputField.LineType.MultiLineNewline;
		Set(manager, "inputField", input);
		writer.SetActive(true);
		GameObject go = SceneFile.Root("Sign");
		TextWriterObject text = go.AddComponent<TextWriterObject>();
		// With limits of 2 lines and 5 characters, "Hello world\nab" is stored as "Hello\nab": the
		// first line is cut to 5 characters and the second fits.
		text.maxLineCount = 2;
		text.maxLineCharacterCount = 5;
		go.SetActive(true);
		go.AddComponent<SignWriter>().OnFinishedPlacement();
		Host.RunFrames(1);

		manager.StartWriting(text);
		canvas.OpenMenuCloseOther(MenuType.TextWriter);
		input.text = "Hello world\nab";
		Host.RunFrames(1);
		Assert.Equal("Hello\nab", text.GetText());
		// After this input the field is MultiLineSubmit, so Return submits instead of adding a
		// line.
		Assert.Equal(InputField.LineType.MultiLineSubmit, input.lineType);
		// Return is held for one frame only, then released.
		Host.SetKey(KeyCode.Return, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.Return, false);
		Assert.False(manager.IsWriting);
		Assert.True(host.PersonController.IsMovementFree);

		manager.StartWriting(text);
		canvas.OpenMenuCloseOther(MenuType.TextWriter);
		// In the second edit, text typed while editing shows on the sign at once.
		text.SetIsBeingEdited(true);
		input.text = "Bye";
		Host.RunFrames(1);
		Assert.Equal("Bye", text.GetText());
		// Aborting brings back the text committed by the earlier Return, not the live "Bye".
		manager.AbortTyping();
		Assert.Equal("Hello\nab", text.GetText());
	}

	[Fact]
	public void BeeHiveFillsHoneyOnlyFromWateredFlowersNearbyAndEmptiesOnHarvest()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		Network_Player guest = Guest(host);
		PlantManager plants = SceneFile.Child(host.gameObject, "PlantManager").AddComponent<PlantManager>();
		// PlantManager is a property on Network_Player and is set through reflection.
		typeof(Network_Player).GetProperty("PlantManager").SetValue(host, plants);
		GameObject go = SceneFile.Root("BeeHive");
		BeeHive hive = go.AddComponent<BeeHive>();
		GameObject honey = SceneFile.Child(go, "Honey");
		// The honey model starts hidden, and the hive's ObjectEnabler shows it once a honey level
		// is reached.
		honey.SetActive(false);
		hive.honeyModelAlternator = go.AddComponent<ObjectEnabler>();
		Set(hive.honeyModelAlternator, "objects", new[] { honey });
		hive.beeParticleSystem = go.AddComponent<ParticleSystem>();
		Set(hive, "beeAmbienceEmitter", Emitter(go));
		Set(hive, "harvestBlockButton", SceneFile.Child(go, "Button").AddComponent<BlockButton_PickupItemText>());
		// A single honey level needs at least one flower, so one watered flower is enough to reach
		// level 0.
		Set(hive, "honeyLevels", new[] { new Beehive_HoneyLevel { minFlowerCount = 1, yield = ScriptableObject.CreateInstance<SO_ItemYield>() } });
		go.SetActive(true);
		go.AddComponent<Block>().OnFinishedPlacement();

		GameObject plotGo = SceneFile.Root("Cropplot");
		// The plot is 3 units from the hive, close enough for the hive to count its plant.
		plotGo.transform.position = new Vector3(3f, 0f, 0f);
		Cropplot plot = plotGo.AddComponent<Cropplot>();
		plot.plantationSlots.Add(new PlantationSlot { transform = SceneFile.Child(plotGo, "Slot").transform });
		plotGo.SetActive(true);
		plot.OnFinishedPlacement();
		Plant flower = SceneFile.Root("Flower").AddComponent<Plant>();
		flower.item = ScriptableObject.CreateInstance<Item_Base>();
		flower.item.UniqueIndex = 119;
		flower.pickupComponent = flower.gameObject.AddComponent<PickupItem>();
		flower.pickupComponent.networkID = flower.gameObject.AddComponent<PickupItem_Networked>();
		Host.RunFrames(10);
		Assert.True(plants.PlantSeed(plot, flower, 77, false, false));
		Host.RunFrames(300);
		// An unwatered flower leaves the hive at level -1, meaning no honey level yet.
		Assert.Equal(-1, hive.currentHoneyLevelIndex);

		plot.AddWater(false);
		Host.RunFrames(300);
		// After watering, the flower counts and the hive reaches level 0.
		Assert.Equal(0, hive.currentHoneyLevelIndex);
		Assert.True(honey.activeSelf);
		// The guest's harvest succeeds and hides the honey.
		Assert.True(hive.Deserialize(new Message_NetworkBehaviour_ID_SteamID(Messages.BeeHiveHarvestOutput, host.Network.NetworkIDManager, hive.ObjectIndex, guest.steamID), guest.steamID));
		Assert.False(honey.activeSelf);
		// A second harvest on the emptied hive returns false.
		Assert.False(hive.Deserialize(new Message_NetworkBehaviour_ID_SteamID(Messages.BeeHiveHarvestOutput, host.Network.NetworkIDManager, hive.ObjectIndex, guest.steamID), guest.steamID));
	}

	[Fact]
	public void ScarecrowLosesOnePartPerHitUntilItIsDestroyed()
	{
		Engine.Fresh();
		HostPlayer();
		GameObject raft = new GameObject("Raft");
		GameObject go = SceneFile.Root("Scarecrow");
		// The scarecrow is parented to a raft object, which is where its broken parts are moved.
		go.transform.SetParent(raft.transform, false);
		Scarecrow scarecrow = go.AddComponent<Scarecrow>();
		Rigidbody[] parts = new Rigidbody[2];
		for (int i = 0; i < parts.Length; i++)
		{
			GameObject part = SceneFile.Child(go, "Part" + i);
			parts[i] = part.AddComponent<Rigidbody>();
			// Parts start kinematic and with water floating switched off, held in place as part of
			// the standing scarecrow.
			parts[i].isKinematic = true;
			part.AddComponent<OnCollisionPlaySound>();
			part.AddComponent<WaterFloatDravelin_Rigidbody>().enabled = false;
		}
		Set(scarecrow, "parts", new System.Collections.Generic.List<Rigidbody>(parts));
		go.SetActive(true);
		go.AddComponent<Block>().OnFinishedPlacement();
		Host.RunFrames(1);

		scarecrow.DamageScarecrow();
		// With two parts, one hit leaves Health 1.
		Assert.Equal(1, scarecrow.Health);
		// The broken part is moved up to the raft, made physical and set to float.
		Assert.Same(raft.transform, parts[0].transform.parent);
		Assert.False(parts[0].isKinematic);
		Assert.True(parts[0].GetComponent<WaterFloatDravelin_Rigidbody>().enabled);
		scarecrow.DamageScarecrow();
		Assert.True(scarecrow.Destroyed);
		// A destroyed scarecrow gives no save data.
		Assert.Null(scarecrow.Serialize_Save());
	}
}
