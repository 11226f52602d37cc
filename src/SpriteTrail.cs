/*
 * Draws afterimages of a sprite. Awake creates trailCount child renderers and a snapshot queue of
 * the same size, and InitRenderers copies the followed renderer's material and sorting order onto
 * them. While the trail is on, Update queues a snapshot of the followed sprite on each interval
 * and copies every stored snapshot onto the renderer at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Chaos/Components/SpriteTrail")]
public class SpriteTrail : MonoBehaviour {

	static GameObject prefab = null;
	public static GameObject Prefab {
		get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SpriteTrail.prefab") : prefab; }
	}

	public int trailCount = 5;
	public float trailInterval = 0.02f;
	private int trailIntervalStopwatchID = -1;

	private FixedSizeQueue<SpriteTrailSnapshot> trailLocations;
	private SpriteTrailSnapshot[] trailLocArray;
	private SpriteTrailSnapshot tempSTS;

	public SpriteRenderer spriteRenderer;
	private SpriteRenderer[] trailRenderers;
	private bool initialized;
	/// <summary>
	/// This field hides the component's own enabled property, so setting it does not stop Unity
	/// from calling Update; Update checks it instead.
	/// </summary>
	public bool enabled;
	public bool useParentRenderer;
	public Color trailColor;

	private SpriteRenderer tempRenderer;

	public void InitRenderers(SpriteRenderer parentRenderer) {
		spriteRenderer = parentRenderer;
		foreach (SpriteRenderer trailRenderer in trailRenderers) {
			trailRenderer.material = spriteRenderer.material;
			trailRenderer.sortingLayerName = "Trail";
			trailRenderer.sortingOrder = spriteRenderer.sortingOrder;
			trailRenderer.color = trailColor;
		}
		initialized = true;
	}

	public void Awake() {
		enabled = false;
		initialized = false;

		List<SpriteRenderer> trailRenderersList = new List<SpriteRenderer>();
		for (int i = 0; i < trailCount; i++) {
			GameObject trailObj = new GameObject();
			trailObj.name = "SpriteTrail" + i.ToString();
			trailObj.transform.SetParent(this.transform);
			SpriteRenderer trailRend = trailObj.AddComponent<SpriteRenderer>();
			trailRenderersList.Add(trailRend);
		}
		trailRenderers = trailRenderersList.ToArray();

		trailLocations = new FixedSizeQueue<SpriteTrailSnapshot>(trailRenderers.Length);
		trailLocArray = trailLocations.GetArray();

		// useParentRenderer must already be set from the prefab or inspector. Otherwise
		// InitRenderers has to be called from outside, and until then Update does nothing.
		if (useParentRenderer) {
			SpriteRenderer parentRenderer = GetComponent<SpriteRenderer>();
			if (parentRenderer != null) {
				InitRenderers(parentRenderer);
			} else {
				InitRenderers(GetComponentInChildren<SpriteRenderer>());
			}
		}
	}

	public void Update() {
		if (!initialized || !enabled) return;

		// When Check returns true, a new one-shot stopwatch of trailInterval starts and a snapshot
		// is queued. With 0.02 seconds and 5 renderers, the trail covers roughly the last tenth of
		// a second.
		if (ChaosStopwatch.Check(trailIntervalStopwatchID)) {
			trailIntervalStopwatchID = ChaosStopwatch.Begin(
				timeValue: trailInterval,
				useInterval: false,
				intervalTime: 0f,
				totalIntervals: 0,
				startingCharges: 0
			);
			trailLocations.Enqueue(new SpriteTrailSnapshot(
				newPos: spriteRenderer.transform.position,
				newScale: spriteRenderer.transform.lossyScale,
				newSprite: spriteRenderer.sprite,
				newSortingOrder: spriteRenderer.sortingOrder
			));
		}

		for (int i = 0; i < trailLocArray.Length; i++) {
			tempSTS = trailLocArray[i];
			if (tempSTS == null) continue;

			tempRenderer = trailRenderers[i];

			tempRenderer.sprite = tempSTS.sprite;
			tempRenderer.transform.position = tempSTS.position;
			tempRenderer.transform.localScale = tempSTS.scale;
			tempRenderer.sortingOrder = tempSTS.sortingOrder;

			// A copy sitting exactly on the live sprite is hidden, so a still sprite shows no
			// afterimage once the snapshots catch up.
			tempRenderer.enabled = (tempRenderer.transform.position != spriteRenderer.transform.position);
		}
	}

	public void Toggle(bool enableTrails = true) {
		if (enableTrails == false) {
			this.enabled = false;
			foreach (SpriteRenderer trailRenderer in trailRenderers) {
				trailRenderer.enabled = false;
			}
			trailLocations.Clear();
		} else {
			this.enabled = true;
			foreach (SpriteRenderer trailRenderer in trailRenderers) {
				// Snapping the trail renderers onto the live sprite keeps them from appearing at a
				// stale spot before fresh snapshots overwrite them.
				trailRenderer.transform.position = spriteRenderer.transform.position;
			}
		}
	}
}

public class SpriteTrailSnapshot {
	public Vector3 position;
	public Vector3 scale;
	public Sprite sprite;
	public int sortingOrder;

	public SpriteTrailSnapshot(Vector3 newPos, Vector3 newScale, Sprite newSprite, int newSortingOrder) {
		this.position = newPos;
		this.scale = newScale;
		this.sprite = newSprite;
		this.sortingOrder = newSortingOrder;
	}
}
