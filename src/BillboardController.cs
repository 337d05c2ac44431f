/*
 * Builds a flat quad mesh at runtime, puts a texture on it and turns it every frame so its front
 * faces a viewer. Awake caches the MeshFilter and Renderer and then calls Create, so dimensions
 * and billboardTexture must be set before that. The created flag lets Create build the mesh only
 * once, until Destroy clears it. In Update, a direction pushed with SetDirectionFromCamera wins
 * for one frame; otherwise the direction comes from the camera set with SetReferenceCamera.
 */
using UnityEngine;

public class BillboardController : MonoBehaviour 
{
	public Texture2D billboardTexture = null;
	public Vector2 dimensions = Vector2.zero;	

	private MeshFilter meshFilter = null;
	private Mesh mesh = null;

	private Vector3[] vertices = null;
	private Vector3[] normals = null;
	private Vector2[] uvs = null;
	private int[] triangles = null;

	private bool created = false;

	private GameObject referenceCamera = null;
	private Vector3 directionFromCamera = Vector3.zero;
	/// <summary>
	/// Set by SetDirectionFromCamera and cleared by Update after one use, so a pushed direction
	/// beats the reference camera only on the frame it was given.
	/// </summary>
	private bool directionProvided = false;

	private Renderer rendererComponent = null;

	void Awake()
	{
		mesh = null;
		vertices = null;
		normals = null;
		uvs = null;
		triangles = null;
		
		created = false;

		referenceCamera = null;
		directionFromCamera = Vector3.zero;
		directionProvided = false;

		meshFilter = GetComponent<MeshFilter>();
		rendererComponent = GetComponent<Renderer>();

		Create();
	}

	public void Create()
	{
		if(meshFilter != null)
		{
			if(!created)
			{
				mesh = new Mesh();
				
				meshFilter.mesh = mesh;
				
				vertices = new Vector3[4];
				normals = new Vector3[4];
				uvs = new Vector2[4];
				triangles = new int[6];
				
				// The corners run bottom-left, top-left, top-right, bottom-right around the local
				// origin; for dimensions (2, 1), vertex 0 is (-1, -0.5, 0) and vertex 2 is (1,
				// 0.5, 0).
				vertices[0] = new Vector3(-dimensions.x/2f, -dimensions.y/2f, 0f);
				vertices[1] = new Vector3(-dimensions.x/2f, dimensions.y/2f, 0f);
				vertices[2] = new Vector3(dimensions.x/2f, dimensions.y/2f, 0f);
				vertices[3] = new Vector3(dimensions.x/2f, -dimensions.y/2f, 0f);
				
				normals[0] = Vector3.forward;
				normals[1] = Vector3.forward;
				normals[2] = Vector3.forward;
				normals[3] = Vector3.forward;
				
				uvs[0] = new Vector2(0f, 0f);
				uvs[1] = new Vector2(0f, 1f);
				uvs[2] = new Vector2(1f, 1f);
				uvs[3] = new Vector2(1f, 0f);

				mesh.vertices = vertices;
				mesh.normals = normals;
				mesh.uv = uvs;
				
				// The two triangles share the diagonal from vertex 3 to vertex 1 and cover the
				// whole quad; the indices follow the corner order above.
				triangles[0] = 3;
				triangles[1] = 1;
				triangles[2] = 0;
				triangles[3] = 3;
				triangles[4] = 2;
				triangles[5] = 1;
				
				mesh.triangles = triangles;

				if(billboardTexture != null && rendererComponent != null)
				{
					rendererComponent.material.SetTexture("_MainTex", billboardTexture);
				}

				created = true;
			}
		}
	}

	/// <summary>
	/// Removes the texture and mesh data and resets created, so a later Create builds a fresh quad,
	/// for example after dimensions change.
	/// </summary>
	public void Destroy()
	{
		if(created)
		{
			if(rendererComponent != null)
			{
				rendererComponent.material.SetTexture("_MainTex", null);
			}

			mesh.triangles = null;
			mesh.uv = null;
			mesh.normals = null;
			mesh.vertices = null;
		
			triangles = null;
			uvs = null;
			normals = null;
			vertices = null;
			
			meshFilter.mesh = null;
			mesh = null;
			
			created = false;
		}
	}

	public void SetReferenceCamera(GameObject newCamera)
	{
		referenceCamera = newCamera;
	}

	public void SetDirectionFromCamera(Vector3 newDirection)
	{
		directionFromCamera = newDirection;
		directionProvided = true;
	}

	void Update()
	{
		if(created)
		{
			if(directionProvided)
			{
				transform.rotation = Quaternion.LookRotation(-directionFromCamera, Vector3.up);
				directionProvided = false; //needs to be set again, as there is no guarantee that the method other classes have to invoke to set the direction is invoked every single frame
			}
			else if(referenceCamera != null)
			{
				// This is the unit vector from the camera to this object; LookRotation of its
				// negation points local +Z, the side the normals face, back toward the camera.
				directionFromCamera = transform.position - referenceCamera.transform.position;
				directionFromCamera.Normalize();

				transform.rotation = Quaternion.LookRotation(-directionFromCamera, Vector3.up);
			}
		}
	}
}
