/*
 * Extends distance culling with a fade. Culling disables colliders, swaps in culledMaterials and
 * lowers material alpha frame by frame until the renderers switch off. Unculling turns renderers
 * and colliders back on and raises alpha, then the original materials return. The trigger methods
 * only set the appearing or disappearing flag, and Update advances the active fade after the base
 * distance check. Materials match renderers by index, in the order GetComponentsInChildren
 * returned them.
 */
using UnityEngine;

public class DistanceCullingFullController : DistanceCullingController 
{
	/// <summary>
	/// Alpha changes by this much per frame, so a full fade from 1 to 0 or back takes about 50
	/// frames.
	/// </summary>
	public const float ALPHA_SPEED = 0.02f;

	public Material[] culledMaterials = null;

	private float alpha = 0f;
	private Collider[] colliders = null;

	private bool appearing = false;
	private bool disappearing = false;

	/// <summary>
	/// Captured in Awake, one per renderer at the same index, so each can be put back when a
	/// fade-in ends.
	/// </summary>
	private Material[] originalMaterials = null;

	protected override void Awake()
	{
		int total = 0;

		Renderer unityRenderer = null;

		base.Awake();

		alpha = 1f;
		colliders = null;
		colliders = GetComponentsInChildren<Collider>();

		originalMaterials = null;
		if(renderers != null)
		{
			total = renderers.Length;

			if(total > 0)
			{
				originalMaterials = new Material[total];
				
				for(int i=0; i<total; i++)
				{
					originalMaterials[i] = null;

					unityRenderer = renderers[i];

					if(unityRenderer != null)
					{
						originalMaterials[i] = unityRenderer.material;
					}
				}
			}
		}

		appearing = false;
		disappearing = false;
	}

	protected override void Update()
	{
		Renderer r = null;
		Material currentMaterial = null;
		Material originalMaterial = null;
		Color currentColor = Color.black;

		// Running the base check first lets a transition triggered this frame start its fade in
		// the same Update.
		base.Update();

		if(appearing && !disappearing)
		{
			alpha += ALPHA_SPEED;

			if(alpha > 1f)
			{
				alpha = 1f;

				appearing = false;
			}

			if(renderers != null)
			{
				for(int i=0; i<renderers.Length; i++)
				{
					r = renderers[i];

					if(r != null)
					{
							currentMaterial = r.material;
								
							if(currentMaterial != null)
							{
								currentColor = currentMaterial.color;
								currentColor.a = alpha;
								currentMaterial.color = currentColor;
							}

						// Once alpha reaches 1 the fade-in is over, and each renderer gets its
						// saved material back in place of the culled one.
						if(!appearing)
						{
							if(originalMaterials != null)
							{
								if(originalMaterials.Length > i)
								{
									originalMaterial = originalMaterials[i];

									if(originalMaterial != null)
									{
										r.material = originalMaterial;
									}
								}
							}
						}
					}
				}
			}
		}

		if(!appearing && disappearing)
		{
			alpha -= ALPHA_SPEED;

			if(alpha < 0f)
			{
				alpha = 0f;

				disappearing = false;
			}

			if(renderers != null)
			{
				for(int i=0; i<renderers.Length; i++)
				{
					r = renderers[i];

					if(r != null)
					{
								currentMaterial = r.material;
								
								if(currentMaterial != null)
								{
									currentColor = currentMaterial.color;
									currentColor.a = alpha;
									currentMaterial.color = currentColor;

									// Renderers stay visible while the fade runs and switch off
									// only once alpha has been clamped to 0.
									if(alpha == 0f)
									{
										r.enabled = false;
									}
								}
					}
				}
			}
		}
	}

	protected override void TriggerCulling()
	{
		Collider unityCollider = null;
		Renderer unityRenderer = null;
		Material newMaterial = null;

		// A reversal in the middle of a fade keeps the current alpha, so the new fade starts from
		// wherever the old one stopped.
		appearing = false;
		disappearing = true;

		if(colliders != null)
		{
			for(int i=0; i<colliders.Length; i++)
			{
				unityCollider = colliders[i];

				if(unityCollider != null)
				{
					unityCollider.enabled = false;
				}
			}
		}

		if(renderers != null)
		{
			if(culledMaterials != null)
			{
				for(int i=0; i<renderers.Length; i++)
				{
					unityRenderer = renderers[i];

					if(unityRenderer != null)
					{
						// If culledMaterials is shorter than renderers, or an entry is null, that
						// renderer keeps its current material and fades on it.
						if(culledMaterials.Length > i)
						{
							newMaterial = culledMaterials[i];

							if(newMaterial != null)
							{
								unityRenderer.material = newMaterial;
							}
						}
					}
				}
			}
		}
	}

	protected override void TriggerUnculling()
	{
		Renderer unityRenderer = null;
		Collider unityCollider = null;

		if(renderers != null)
		{
			for(int i=0; i<renderers.Length; i++)
			{
				unityRenderer = renderers[i];

				if(unityRenderer != null)
				{
					unityRenderer.enabled = true;
				}
			}
		}
		
		appearing = true;
		disappearing = false;

		if(colliders != null)
		{
			for(int i=0; i<colliders.Length; i++)
			{
				unityCollider = colliders[i];

				if(unityCollider != null)
				{
					unityCollider.enabled = true;
				}
			}
		}
	}
}
