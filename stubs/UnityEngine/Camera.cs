/******************************************************************************
 * Engine stand-in (not Unity): a perspective Camera. ScreenPointToRay and
 * WorldToScreenPoint from the screen size and the field of view.
 *****************************************************************************/
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;

		public static Camera main
		{
			get
			{
				foreach(GameObject gameObject in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = gameObject.GetComponent<Camera>();
					if(camera != null && camera.enabled == true) return camera;
				}
				return null;
			}
		}

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * aspect;
			float nx = (position.x / Screen.width) * 2f - 1f;
			float ny = (position.y / Screen.height) * 2f - 1f;
			Vector3 local = new Vector3(nx * halfWidth, ny * halfHeight, 1f);
			Vector3 direction = transform.rotation * local;
			// The origin lies nearClipPlane along the ray's direction, while Unity puts it on the
			// near plane itself, so off-centre rays start a little nearer the camera here.
			return new Ray(transform.position + direction.normalized * nearClipPlane, direction);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * aspect;
			if(Mathf.Abs(local.z) < 1E-6f) local.z = 1E-6f;
			float nx = local.x / (local.z * halfWidth);
			float ny = local.y / (local.z * halfHeight);
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
		}
	}
}
