/*
 * Hides an object's renderers when it is farther than a culling distance from a reference object,
 * and shows them again once it comes back in range. The distance comes from
 * SetCommonCullingDistance unless specialCullingDistance is positive. Update calls the virtual
 * TriggerCulling and TriggerUnculling only when the culled state changes, so subclasses can
 * replace the hide and show steps.
 */
using UnityEngine;

public class DistanceCullingController : MonoBehaviour 
{
	public float specialCullingDistance = 0f;
	public bool fromAvatar = false;

	private float commonCullingDistance = 0f;
	protected bool culled = false;

	protected Renderer[] renderers = null;

	private GameObject referenceObject = null;

	protected virtual void Awake()
	{
		commonCullingDistance = 0f;
		culled = false;

		renderers = GetComponentsInChildren<Renderer>();

		referenceObject = null;
	}

	public void SetReferenceObject(GameObject newReferenceObject)
	{
		referenceObject = newReferenceObject;
	}

	public void SetCommonCullingDistance(float newCullingDistance)
	{
		commonCullingDistance = newCullingDistance;
	}

	protected virtual void Update()
	{
		float cullingDistance = commonCullingDistance;
		Vector3 distanceToCamera = new Vector3(0f,0f,0f);

		if(referenceObject != null)
		{
			if(specialCullingDistance > 0f)
			{
				cullingDistance = specialCullingDistance;
			}

			// No reference object, or a distance of zero or less, turns culling off and keeps the
			// current state as it is.
			if(cullingDistance > 0f)
			{
				distanceToCamera = transform.position - referenceObject.transform.position;
					
				// Comparing squared lengths avoids a square root; with distance 30, the object is
				// culled once its squared offset exceeds 900.
				if(Vector3.SqrMagnitude(distanceToCamera) > cullingDistance * cullingDistance)
				{
					if(!culled)
					{
						TriggerCulling();

						culled = true;
					}
				}
				else
				{
					if(culled)
					{
						TriggerUnculling();
							
						culled = false;
					}
				}
			}
		}
	}

	protected virtual void TriggerCulling()
	{
		Renderer unitRenderer = null;

		if(renderers != null)
		{
			for(int i=0; i<renderers.Length; i++)
			{
				unitRenderer = renderers[i];

				if(unitRenderer != null)
				{
					unitRenderer.enabled = false;
				}
			}
		}
	}

	protected virtual void TriggerUnculling()
	{
		Renderer unitRenderer = null;

		if(renderers != null)
		{
			for(int i=0; i<renderers.Length; i++)
			{
				unitRenderer = renderers[i];

				if(unitRenderer != null)
				{
					unitRenderer.enabled = true;
				}
			}
		}
	}
}
