// Stand-in for the Unity engine (UnityEngine.Camera): plain, no rendering.
// The viewport conversion is orthographic maths on the camera's position, rotation,
// orthographicSize, viewport rect and Screen.width/height.

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (var cam in FindObjectsOfType<Camera>())
					if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
				return null;
			}
		}

		// The camera's part of the screen, in pixels.
		Rect pixelRect
		{
			get
			{
				Rect r = rect;
				float w = Screen.width, h = Screen.height;
				float xMin = Mathf.Clamp01(r.x), yMin = Mathf.Clamp01(r.y);
				float xMax = Mathf.Clamp01(r.x + r.width), yMax = Mathf.Clamp01(r.y + r.height);
				return new Rect(xMin * w, yMin * h, (xMax - xMin) * w, (yMax - yMin) * h);
			}
		}

		// Width over height of the camera's part of the screen.
		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		// ---- conversions -----------------------------------------------------------------------
		// Camera space: x right, y up, z the distance in front of the camera.
		Vector3 ToCameraSpace(Vector3 world)
		{
			Transform t = transform;
			return Quaternion.Inverse(t.rotation) * (world - t.position);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = ToCameraSpace(position);
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3(halfW == 0f ? 0.5f : c.x / (2f * halfW) + 0.5f, halfH == 0f ? 0.5f : c.y / (2f * halfH) + 0.5f, c.z);
		}
	}
}
