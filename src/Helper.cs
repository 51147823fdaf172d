/*
 * The network and camera references are cached in static fields, filled lazily by their getters
 * and cleared by Start and OnLeaveGame so the next read after a session change looks them up
 * again. Player queries all go through Players, which reads Network.remoteUsers and skips null
 * entries. The cursor, player and drop helpers return a neutral result (null, false, the input
 * point or an empty array) when the network, camera or player is missing.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Steamworks;
using UnityEngine;
using UnityEngine.AI;

/*
 * The game's shared helpers: localisation, logging, value mapping, cursor raycasts, player queries
 * for the creatures, vision and navmesh checks, item dropping and the scene-event broadcast.
 * GameManager calls Start, Update and OnLeaveGame so that the cached references follow the session.
 */
public static class Helper
{
	private static Raft_Network network;
	private static Camera mainCamera;

	/// <summary>
	/// Prefers the local player's camera and falls back to Camera.main; a destroyed cached camera
	/// compares equal to null under Unity's check, so it is looked up again.
	/// </summary>
	public static Camera MainCamera
	{
		get
		{
			if (mainCamera == null)
			{
				Network_Player localPlayer = LocalPlayer;
				mainCamera = localPlayer != null && localPlayer.Camera != null ? localPlayer.Camera : Camera.main;
			}
			return mainCamera;
		}
	}

	private static Raft_Network Network
	{
		get
		{
			if (network == null)
			{
				network = ComponentManager<Raft_Network>.Value;
			}
			return network;
		}
	}

	private static Network_Player LocalPlayer
	{
		get { return Network != null ? Network.GetLocalPlayer() : null; }
	}

	/// <summary>
	/// An iterator: a missing network gives an empty sequence rather than an exception.
	/// </summary>
	private static IEnumerable<Network_Player> Players
	{
		get
		{
			if (Network == null)
			{
				yield break;
			}
			foreach (Network_Player player in Network.remoteUsers.Values)
			{
				if (player != null)
				{
					yield return player;
				}
			}
		}
	}

	#region Session
	public static void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		// Clearing the camera makes the next MainCamera read pick up the new session's player
		// camera.
		mainCamera = null;
	}

	public static void Update()
	{
		// Only fills a missing reference; an existing one is kept.
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
	}

	public static void OnLeaveGame()
	{
		mainCamera = null;
		network = null;
	}

	/// <summary>
	/// Collects roots from the persistent managers and every loaded scene and calls OnSceneEvent on
	/// each MonoBehaviour implementing SceneEventInterface, inactive ones included. The HashSet
	/// makes a receiver reached through more than one root hear the event once, and a receiver that
	/// throws is logged while the rest still get it.
	/// </summary>
	public static void BroadCastToScene(SceneEvent sceneEvent)
	{
		HashSet<SceneEventInterface> receivers = new HashSet<SceneEventInterface>();
		// A copy, because Objects returns the shared list and the AddRange below would otherwise
		// grow it.
		List<GameObject> roots = new List<GameObject>(DontDestroyOnLoadManager.Objects);
		for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
		{
			UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
			// Scenes still loading or unloading are skipped.
			if (scene.isLoaded)
			{
				roots.AddRange(scene.GetRootGameObjects());
			}
		}
		foreach (GameObject root in roots)
		{
			if (root == null)
			{
				continue;
			}
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (behaviour is SceneEventInterface receiver && receivers.Add(receiver))
				{
					try
					{
						receiver.OnSceneEvent(sceneEvent);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}

	public static void LogBuild(string message)
	{
		Debug.Log(message);
	}

	public static void ClearConsole()
	{
		// The editor console is not reachable from the game; a marker line separates the output instead.
		Debug.Log("----------------------------------------");
	}
	#endregion

	#region Localisation and values
	/// <summary>
	/// The translation of a term. With applyParameters the {[PARAM]} tags are filled from LocalizationParameters.
	/// </summary>
	public static string GetTerm(string term, bool applyParameters = true)
	{
		if (string.IsNullOrEmpty(term))
		{
			return string.Empty;
		}
		// A null translation becomes an empty string, so callers never get null back.
		return LocalizationManager.GetTranslation(term, true, 0, true, applyParameters) ?? string.Empty;
	}

	/// <summary>
	/// Reads a value back from save data, also where it was stored as another numeric type.
	/// </summary>
	public static T ObjToValue<T>(this object obj)
	{
		// Example: a double 2.5 read as float fails the direct check and ChangeType gives 2.5f; an
		// int 3 read as an enum becomes that enum's value 3; anything else gives default(T).
		if (obj is T value)
		{
			return value;
		}
		if (obj != null && typeof(T).IsEnum)
		{
			return (T)Enum.ToObject(typeof(T), obj);
		}
		if (obj is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
		{
			return (T)Convert.ChangeType(obj, typeof(T));
		}
		return default(T);
	}

	public static float MapValue(float fromMin, float fromMax, float value, float toMin, float toMax)
	{
		// Note the argument order: value sits in the middle. MapValue(0, 10, 5, 100, 200) gives
		// 150; equal fromMin and fromMax give toMin.
		return value.Remap(fromMin, fromMax, toMin, toMax);
	}

	public static float NormalizeValue(float value, float min, float max)
	{
		// Clamped to 0..1, and 0 when min equals max.
		return Mathf.InverseLerp(min, max, value);
	}

	/// <summary>
	/// Frame-rate independent exponential approach of a towards b; lambda is the rate per second.
	/// </summary>
	public static float Damp(float a, float b, float lambda, float deltaTime)
	{
		// Example: lambda 5 with deltaTime 0.1 moves a 1 - e^-0.5 ≈ 39% toward b; two frames of
		// 0.05 leave the same e^-0.5 of the gap, hence frame-rate independence.
		return Mathf.Lerp(a, b, 1f - Mathf.Exp(-lambda * deltaTime));
	}

	public static int RandomOneMinus()
	{
		// The integer Range excludes its upper bound, so 0 and 1 come up equally often.
		return UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
	}

	public static bool IntToBool(int value)
	{
		return value != 0;
	}

	public static Vector3 XZDirectionFromAngle(float angleInDegrees)
	{
		float radians = angleInDegrees * Mathf.Deg2Rad;
		// 0 degrees points along +Z and 90 along +X, turning clockwise seen from above.
		return new Vector3(Mathf.Sin(radians), 0f, Mathf.Cos(radians));
	}

	/// <summary>
	/// A point on the quadratic curve from a to b whose control point is height above their middle
	/// (negative height makes a rope sag).
	/// </summary>
	public static Vector3 GetBezierCurveValue(Vector3 a, Vector3 b, float height, float t)
	{
		return GetBezierCurveValue(a, b, Vector3.up * height, t);
	}

	public static Vector3 GetBezierCurveValue(Vector3 a, Vector3 b, Vector3 controlOffset, float t)
	{
		// Example: a (0,0,0), b (10,0,0), height -2 gives control (5,-2,0); at t 0.5 the point is
		// (5,-1,0), half the control offset.
		Vector3 control = (a + b) * 0.5f + controlOffset;
		float u = 1f - t;
		return u * u * a + 2f * u * t * control + t * t * b;
	}

	public static Vector3 GetRandomPointAroundOrigin(Vector3 origin, float minRadius, float maxRadius)
	{
		// Origin's height is kept; angle and radius are each drawn uniformly.
		return origin + XZDirectionFromAngle(UnityEngine.Random.Range(0f, 360f)) * UnityEngine.Random.Range(minRadius, maxRadius);
	}
	#endregion

	#region Geometry
	public static bool WithinDistance(Vector3 a, Vector3 b, float distance)
	{
		// Squared lengths avoid a square root; a point exactly at the distance counts as within.
		return (a - b).sqrMagnitude <= distance * distance;
	}

	public static float GetAngleBetweenObjects(Transform from, Transform to, bool xzOnly)
	{
		Vector3 forward = from.forward;
		Vector3 direction = to.position - from.position;
		if (xzOnly)
		{
			forward = forward.XZOnly();
			direction = direction.XZOnly();
		}
		// Vector3.Angle is unsigned (0..180), so left and right of forward give the same value.
		return Vector3.Angle(forward, direction);
	}

	/// <summary>
	/// Which side of self's local Z axis other is on: (0, 0, 1) in front, (0, 0, -1) behind.
	/// </summary>
	public static Vector3 GetAxisComparedToZOnly(Transform other, Transform self)
	{
		// A point level with self (local z exactly 0) counts as in front.
		return new Vector3(0f, 0f, self.InverseTransformPoint(other.position).z >= 0f ? 1f : -1f);
	}

	public static bool IsPointInOABB_XZOnly(Vector3 point, Transform box, Vector3 size, Vector3 offset)
	{
		// offset and size are in the box's local units, scale included by InverseTransformPoint;
		// height is ignored.
		Vector3 local = box.InverseTransformPoint(point) - offset;
		return Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.z) <= size.z * 0.5f;
	}

	public static bool IsLineIntersectingCircle(Vector3 lineStart, Vector3 lineEnd, Vector3 center, float radius)
	{
		Vector3 line = lineEnd - lineStart;
		// Projects the center onto the segment, clamped to its ends; a zero-length line tests the
		// start point. Example: line (0,0,0) to (10,0,0), center (5,0,3), radius 3 gives t 0.5 and
		// distance exactly 3, so true.
		float t = line.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(center - lineStart, line) / line.sqrMagnitude) : 0f;
		return (lineStart + line * t - center).sqrMagnitude <= radius * radius;
	}

	public static bool ObjectIsOnLayer(this GameObject obj, LayerMask mask)
	{
		return obj != null && (mask.value & (1 << obj.layer)) != 0;
	}

	public static bool ObjectIsOnLayerParentedToRaft(GameObject obj, LayerMask mask)
	{
		GameManager gameManager = SingletonGeneric<GameManager>.Singleton;
		// Both the layer and ancestry under the raft's locked pivot must match.
		return ObjectIsOnLayer(obj, mask) && gameManager != null && obj.transform.IsChildOf(gameManager.lockedPivot);
	}

	public static void SetParentFromParentType(Transform transform, ParentType parentType)
	{
		GameManager gameManager = SingletonGeneric<GameManager>.Singleton;
		// Any type other than LockedPivot, or a missing GameManager, detaches to the scene root,
		// keeping world position.
		transform.SetParentSafe(parentType == ParentType.LockedPivot && gameManager != null ? gameManager.lockedPivot : null);
	}

	public static void DrawArrowPath(Vector3 from, Vector3 to, Color color, float arrowSize)
	{
		Debug.DrawLine(from, to, color);
		Vector3 back = (from - to).normalized * arrowSize;
		// Each arrowhead line runs from the tip back arrowSize along the path and half arrowSize
		// to one side.
		Vector3 side = Vector3.Cross(back, Vector3.up).normalized * arrowSize * 0.5f;
		Debug.DrawLine(to, to + back + side, color);
		Debug.DrawLine(to, to + back - side, color);
	}

	/// <summary>
	/// Where a point drawn by the first-person hand camera appears to the main camera.
	/// </summary>
	public static Vector3 WorldPointToFOVPoint(Vector3 worldPoint)
	{
		Network_Player localPlayer = LocalPlayer;
		if (localPlayer == null || localPlayer.HandCamera == null || MainCamera == null)
		{
			return worldPoint;
		}
		// The hand camera's viewport position, with z as distance from that camera, is reread by
		// the main camera, so screen position and depth carry over.
		return MainCamera.ViewportToWorldPoint(localPlayer.HandCamera.WorldToViewportPoint(worldPoint));
	}

	public static Vector3 WorldPointToFOVPointLocal(Vector3 worldPoint, Transform space)
	{
		return space.InverseTransformPoint(WorldPointToFOVPoint(worldPoint));
	}
	#endregion

	#region Raycasts and collisions
	public static bool HitAtCursor(out RaycastHit hit, float distance, LayerMask mask, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.Ignore)
	{
		// Set first so the out value is defined even when no camera exists.
		hit = default(RaycastHit);
		Camera camera = MainCamera;
		return camera != null && Physics.Raycast(camera.transform.position, camera.transform.forward, out hit, distance, mask, triggerInteraction);
	}

	public static bool HitAllAtCursor(out RaycastHit[] hits, float distance, LayerMask mask)
	{
		Camera camera = MainCamera;
		// RaycastAll results are not sorted by distance.
		hits = camera != null ? Physics.RaycastAll(camera.transform.position, camera.transform.forward, distance, mask) : new RaycastHit[0];
		return hits.Length > 0;
	}

	public static bool SphereHitAtCursor(out RaycastHit hit, float distance, float radius, LayerMask mask)
	{
		hit = default(RaycastHit);
		Camera camera = MainCamera;
		return camera != null && Physics.SphereCast(camera.transform.position, radius, camera.transform.forward, out hit, distance, mask);
	}

	public static bool SphereHitAllAtCursor(out RaycastHit[] hits, float distance, float radius, LayerMask mask)
	{
		Camera camera = MainCamera;
		hits = camera != null ? Physics.SphereCastAll(camera.transform.position, radius, camera.transform.forward, distance, mask) : new RaycastHit[0];
		return hits.Length > 0;
	}

	public static RaycastInteractable FindInteractable(float distance, QueryTriggerInteraction triggerInteraction)
	{
		if (HitAtCursor(out RaycastHit hit, distance, LayerMasks.MASK_RaycastInteractable, triggerInteraction))
		{
			// The interactable may sit on the hit collider's object or any ancestor; null when
			// none does.
			return hit.transform.GetComponentInParent<RaycastInteractable>();
		}
		return null;
	}

	public static bool CheckForRoofAbovePoint(Vector3 point, Vector3 up, float distance)
	{
		// The ray starts 0.1 along up from the point and reaches distance beyond that, on the
		// Block mask only.
		return Physics.Raycast(point + up * 0.1f, up, distance, LayerMasks.MASK_Block);
	}

	public static List<Cropplot> FindNearbyCropplots(Vector3 position, float distance, LayerMask mask)
	{
		List<Cropplot> cropplots = new List<Cropplot>();
		foreach (Collider collider in Physics.OverlapSphere(position, distance, mask))
		{
			// Several colliders of one plot give that plot once, and colliders with no plot add
			// nothing.
			cropplots.AddUniqueOnly(collider.GetComponentInParent<Cropplot>());
		}
		cropplots.Remove(null);
		return cropplots;
	}

	public static Collider[] GetCollisions(BoxCollider box, LayerMask mask, BoxCollider[] ignore)
	{
		List<Collider> collisions = new List<Collider>(GetCollisions(box, mask, 1f));
		if (ignore != null)
		{
			// Removes only colliders that are the very instances in ignore.
			collisions.RemoveAll(collider => Array.IndexOf(ignore, collider) >= 0);
		}
		return collisions.ToArray();
	}

	public static Collider[] GetCollisions(BoxCollider box, LayerMask mask, float sizeMultiplier)
	{
		if (box == null)
		{
			return new Collider[0];
		}
		// Example: size (2,1,2), multiplier 1, lossyScale (1,1,1) gives half extents (1,0.5,1);
		// Collide makes triggers count too.
		Vector3 halfExtents = Vector3.Scale(box.size * 0.5f * sizeMultiplier, box.transform.lossyScale);
		List<Collider> collisions = new List<Collider>(Physics.OverlapBox(box.transform.TransformPoint(box.center), halfExtents, box.transform.rotation, mask, QueryTriggerInteraction.Collide));
		// The box overlaps itself, so it is taken out of the result.
		collisions.Remove(box);
		return collisions.ToArray();
	}

	public static bool IsColliding(BoxCollider box, LayerMask mask, BoxCollider[] ignore, out Collider collision)
	{
		Collider[] collisions = GetCollisions(box, mask, ignore);
		// The reported collision is whichever OverlapBox listed first.
		collision = collisions.Length > 0 ? collisions[0] : null;
		return collision != null;
	}

	public static bool HasClearVision(Vector3 from, Vector3 to, LayerMask mask, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal)
	{
		return !Physics.Linecast(from, to, mask, triggerInteraction);
	}

	public static bool HasClearVision(Vector3 from, Vector3 to, LayerMask mask, float distance, QueryTriggerInteraction triggerInteraction)
	{
		// Unlike the Linecast variant, the ray runs the given distance along the direction to to,
		// which may stop short of or pass beyond to.
		return !Physics.Raycast(from, to - from, distance, mask, triggerInteraction);
	}

	public static bool HasClearVision(Vector3 from, Vector3 to, float radius, LayerMask mask, QueryTriggerInteraction triggerInteraction)
	{
		Vector3 direction = to - from;
		// A thick ray: anything within radius of the path blocks vision.
		return !Physics.SphereCast(from, radius, direction, out _, direction.magnitude, mask, triggerInteraction);
	}

	public static bool HasClearVisionAndWithinRange(Vector3 from, Vector3 to, LayerMask mask, float range)
	{
		// The distance check runs first, so no linecast is made for far points.
		return WithinDistance(from, to, range) && HasClearVision(from, to, mask);
	}
	#endregion

	#region Players
	public static bool LocalPlayerIsWithinDistance(Vector3 position, float distance)
	{
		Network_Player localPlayer = LocalPlayer;
		return localPlayer != null && WithinDistance(localPlayer.transform.position, position, distance);
	}

	public static bool IsAllPlayersWithinDistance(Vector3 position, float distance)
	{
		foreach (Network_Player player in Players)
		{
			if (!WithinDistance(player.transform.position, position, distance))
			{
				return false;
			}
		}
		// With no players at all the result is true.
		return true;
	}

	public static bool IsAPlayerOnTheRaft()
	{
		foreach (Network_Player player in Players)
		{
			// Dead players never count as on the raft.
			if (!player.PlayerScript.IsDead && player.PersonController.HasRaftAsParent)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A player the sharks may go for: alive, swimming and not on the raft.
	/// </summary>
	public static bool IsValidWaterTarget(Network_Player player)
	{
		return player != null && !player.PlayerScript.IsDead && !player.UsingNoclip
			&& player.PersonController.controllerType == ControllerType.Water && !player.PersonController.HasRaftAsParent;
	}

	public static bool HasVisionToPlayer(Network_Player player, Vector3 from, bool toFeet = false, bool ignoreObstruction = false, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal)
	{
		if (player == null)
		{
			return false;
		}
		// ignoreObstruction returns true without any raycast; toFeet aims at FeetPosition instead
		// of the transform's origin.
		return ignoreObstruction || HasClearVision(from, toFeet ? player.FeetPosition : player.transform.position, LayerMasks.MASK_Obstruction, triggerInteraction);
	}

	public static List<Network_Player> PlayersWithinRange(Vector3 point, float range, bool ignoreDead = false, bool checkHeight = true, bool includeLocal = true)
	{
		List<Network_Player> players = new List<Network_Player>();
		foreach (Network_Player player in Players)
		{
			if ((ignoreDead && player.PlayerScript.IsDead) || (!includeLocal && player.IsLocalPlayer))
			{
				continue;
			}
			if (PlayerDistance(player, point, checkHeight) <= range)
			{
				players.Add(player);
			}
		}
		return players;
	}

	public static Network_Player ClosestPlayerToPoint(Vector3 point, bool ignoreDead)
	{
		return ClosestPlayerToPoint(point, float.MaxValue, ignoreDead);
	}

	public static Network_Player ClosestPlayerToPoint(Vector3 point, float maxDistance = float.MaxValue, bool ignoreDead = true, bool checkHeight = true)
	{
		return ClosestPlayer(point, maxDistance, ignoreDead, checkHeight, false);
	}

	public static Network_Player ClosestPlayerInWaterToPoint(Vector3 point, float maxDistance, bool ignoreDead = true)
	{
		return ClosestPlayer(point, maxDistance, ignoreDead, true, true);
	}

	private static Network_Player ClosestPlayer(Vector3 point, float maxDistance, bool ignoreDead, bool checkHeight, bool inWaterOnly)
	{
		Network_Player closest = null;
		// Starting at maxDistance with <= means a player exactly at maxDistance can be returned,
		// and on a tie the later player in Players wins.
		float closestDistance = maxDistance;
		foreach (Network_Player player in Players)
		{
			if ((ignoreDead && player.PlayerScript.IsDead) || (inWaterOnly && !IsValidWaterTarget(player)))
			{
				continue;
			}
			float distance = PlayerDistance(player, point, checkHeight);
			if (distance <= closestDistance)
			{
				closest = player;
				closestDistance = distance;
			}
		}
		return closest;
	}

	private static float PlayerDistance(Network_Player player, Vector3 point, bool checkHeight)
	{
		// checkHeight false measures on the XZ plane only, ignoring height.
		return checkHeight ? Vector3.Distance(player.transform.position, point) : player.transform.position.DistanceXZ(point);
	}

	public static void SetCursorVisibleAndLockState(bool visible, CursorLockMode lockMode)
	{
		Cursor.visible = visible;
		Cursor.lockState = lockMode;
	}

	public static Sprite GetSmallSteamAvatarFromID(CSteamID steamID)
	{
		int image = SteamFriends.GetSmallFriendAvatar(steamID);
		// A handle of zero or less, a failed size query or a zero-sized image all give null.
		if (image <= 0 || !SteamUtils.GetImageSize(image, out uint width, out uint height) || width == 0 || height == 0)
		{
			return null;
		}
		// Four bytes per pixel: a 32×32 avatar takes 4096 bytes.
		byte[] rgba = new byte[width * height * 4];
		if (!SteamUtils.GetImageRGBA(image, rgba, rgba.Length))
		{
			return null;
		}
		// Steam hands the rows top first, textures start at the bottom.
		int rowLength = (int)width * 4;
		byte[] flipped = new byte[rgba.Length];
		for (int row = 0; row < height; row++)
		{
			// Example with height 32: source row 0 goes to destination row 31, row 31 to row 0.
			Buffer.BlockCopy(rgba, row * rowLength, flipped, ((int)height - 1 - row) * rowLength, rowLength);
		}
		Texture2D texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);
		texture.LoadRawTextureData(flipped);
		texture.Apply();
		// The sprite covers the whole texture with its pivot at the center.
		return Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Drops an item into the world for everyone: the host spawns it and tells the others, a client asks the host.
	/// </summary>
	public static void DropItem(ItemInstance item, Vector3 position, Vector3 direction, bool parentedToRaft)
	{
		PickupObjectManager pickupObjectManager = ComponentManager<PickupObjectManager>.Value;
		if (item == null || Network == null || pickupObjectManager == null)
		{
			return;
		}
		if (Raft_Network.IsHost)
		{
			// The host allocates the index so every peer's copy of the item shares it.
			uint objectIndex = SaveAndLoad.GetUniqueObjectIndex();
			PickupObjectManager.DropItem(item, position, direction, objectIndex, parentedToRaft);
			Network.RPC(new Message_DropItem(Messages.DropItem, pickupObjectManager, item, position, direction, objectIndex, parentedToRaft), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			// The client's message carries index 0 and the item is not spawned locally here.
			Network.SendP2P(Network.HostID, new Message_DropItem(Messages.DropItem, pickupObjectManager, item, position, direction, 0, parentedToRaft), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}
	#endregion

	#region Navmesh
	public static Vector3 GetClosestPointOnNavMesh(Vector3 position, float maxDistance)
	{
		// Falls back to the input position when no navmesh lies within maxDistance.
		return NavMesh.SamplePosition(position, out NavMeshHit hit, maxDistance, NavMesh.AllAreas) ? hit.position : position;
	}

	/// <summary>
	/// A navmesh point on the line from start through target, extraDistance beyond the target, tested
	/// every checkStep. BEFORE walks back from the far end and takes the first point found (gaps are
	/// jumped); AFTER walks out from the start and stops where the navmesh first ends.
	/// </summary>
	public static Vector3 GetClosestPointOnNavMeshInDirectionTo(Vector3 start, Vector3 target, float extraDistance, float checkStep, float snapDistance, NavCheckType checkType = NavCheckType.BEFORE)
	{
		// When target equals start, the normalized direction is zero and every sample lands on
		// start.
		Vector3 direction = target - start;
		float length = direction.magnitude + extraDistance;
		direction.Normalize();
		// A floor of 0.05 keeps a zero or negative checkStep from looping forever.
		float step = Mathf.Max(checkStep, 0.05f);
		// Fallback result: start snapped to the navmesh, or start itself if none is near.
		Vector3 result = GetClosestPointOnNavMesh(start, snapDistance);
		NavMeshHit hit;
		if (checkType == NavCheckType.AFTER)
		{
			// Example with length 5, step 1: samples 1, 2, ... 5 and stops at the first miss,
			// keeping the last hit.
			for (float distance = step; distance <= length; distance += step)
			{
				if (!NavMesh.SamplePosition(start + direction * distance, out hit, snapDistance, NavMesh.AllAreas))
				{
					break;
				}
				result = hit.position;
			}
			return result;
		}
		// Distance 0 itself is never sampled; if nothing hits, the snapped start is returned.
		for (float distance = length; distance > 0f; distance -= step)
		{
			if (NavMesh.SamplePosition(start + direction * distance, out hit, snapDistance, NavMesh.AllAreas))
			{
				return hit.position;
			}
		}
		return result;
	}
	#endregion
}
