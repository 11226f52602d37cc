/*
 * Emits air-walk particles at most once per spot within a short window, so repeated requests at
 * the same place don't stack. Each call shifts the position half a unit right and down and,
 * outside tier scenes, adds the active room's world offset. It then checks a static timestamp
 * table shared by every emitter before handing off to the base emit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirWalkEmitter : ParticleEffect {
	public static Dictionary<Vector2, float> _airWalkTimestamps;
	public static Dictionary<Vector2, float> AirWalkTimestamps {
		get { return _airWalkTimestamps ?? (_airWalkTimestamps = new Dictionary<Vector2, float>()); }
	}
	private float timeStampThreshold = 0.75f;

	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null) {
		Vector2 positionKey = position ?? Vector2.zero;
		positionKey += new Vector2(0.5f, -0.5f);
		position += new Vector3(0.5f, -0.5f);

		if (!NextLevelLoader.InTierScene()) {
			if (mainRoomObj == null || Application.loadedLevelName != mainRoomObjLevelName) {
				// cache the active room
				Room[] rooms = FindObjectsOfType<Room>();
				for (int i = 0; i < rooms.Length; i++) {
					if (rooms[i].gameObject.activeSelf) {
						mainRoomObj = rooms[i].gameObject;
						break;
					}
				}
			}
			if (mainRoomObj != null) {
				positionKey += (Vector2) mainRoomObj.transform.position;
				position += mainRoomObj.transform.position;
			}
		}

		// Example: a call for key (2.5, 2.5) at 1.5 seconds, after one at 1.0, returns here
		// because 0.5 is under 0.75. A skipped call leaves the stored time unchanged.
		if (AirWalkTimestamps.ContainsKey(positionKey) && (Time.time - AirWalkTimestamps[positionKey]) < timeStampThreshold) return;

		AirWalkTimestamps[positionKey] = Time.time;

		base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}

	private GameObject mainRoomObj;
	private string mainRoomObjLevelName;
}
