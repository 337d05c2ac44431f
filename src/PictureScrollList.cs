/*
 * Drives a carousel of textured panels: an origin panel, a row of gallery panels and a sink panel.
 * Each panel shows one picture from a list, and the middle gallery panel holds the focused
 * picture. Every panel tracks a picture index and a cycle count, where cycle 1 means the first
 * pass through the list; panels on any other cycle are kept transparent, so the list never visibly
 * wraps. ShiftNext and ShiftPrevious swap textures at once and can jump panels to a neighbouring
 * slot and enter a shifting state. UpdateState must then run every frame to slide them home, and
 * only then are new shifts accepted.
 */
using UnityEngine;

public class PictureScrollList {
	/// <summary>
	/// List state codes: SHIFTING_NEXT, STILL and SHIFTING_PREVIOUS lie in the range 0 to 2 bounded
	/// by SMALLEST_LIST_STATE and BIGGEST_LIST_STATE, while INVALID marks the list while the
	/// constructor is still running.
	/// </summary>
	public const int LIST_STATE_INVALID = -1;
	public const int SMALLEST_LIST_STATE = 0;
	public const int LIST_STATE_SHIFTING_NEXT = 0;
	public const int LIST_STATE_STILL = 1;
	public const int LIST_STATE_SHIFTING_PREVIOUS = 2;
	public const int BIGGEST_LIST_STATE = 2;
	/// <summary>
	/// Fraction of the remaining gap covered per second of frame time in RecoverFromDisturbance; at
	/// 7 and 60 frames per second each frame closes about 7/60 ≈ 0.117 of the gap.
	/// </summary>
	public const float DEFAULT_TRANSITION_FACTOR = 7.0f;
	/// <summary>
	/// Compared against a squared distance, so a panel snaps into its slot once it is within 0.1
	/// units (0.1² = 0.01).
	/// </summary>
	public const float DEFAULT_OFFSET_TOLERANCE = 0.01f;
	
	/// <summary>
	/// Shifts are accepted only in LIST_STATE_STILL; a non-immediate shift keeps a shifting state
	/// here until UpdateState finds every panel back in place.
	/// </summary>
	private int listState;
	
	private GameObject originPanel;
	/// <summary>
	/// Resting slot of the origin panel, captured at construction; RecoverFromDisturbance returns
	/// the origin panel here, and ShiftPrevious starts the panel entering gallery slot 0 from here.
	/// </summary>
	private Vector3 originPosition;
	private Vector3 originScale;
	private Renderer originRenderer;
	/// <summary>
	/// Picture index and cycle shown by the origin panel; -1 until DistributePictures assigns them,
	/// and left at -1 when the panel has no Renderer.
	/// </summary>
	private int originPictureIndex;
	private int originPictureCycle;
	
	private GameObject[] galleryPanels;
	private Vector3[] galleryPositions;
	private Vector3[] galleryScales;
	private Renderer[] galleryRenderers;
	/// <summary>
	/// Per-slot picture index and cycle; slot galleryHalfIndex holds the focused picture read by
	/// the getters and by both Allowed checks.
	/// </summary>
	private int[] galleryPictureIndex;
	private int[] galleryPictureCycle;
	/// <summary>
	/// Middle slot, floor(length / 2): 3 panels give 1, 4 panels give 2; stays -1 with no gallery
	/// panels, which makes every shift check and getter fail.
	/// </summary>
	private int galleryHalfIndex;
	
	private GameObject sinkPanel;
	private Vector3 sinkPosition;
	private Vector3 sinkScale;
	private Renderer sinkRenderer;
	private int sinkPictureIndex;
	private int sinkPictureCycle;
	
	private Texture2D[] pictures;
	private int picturesLength;
	
	private int galleryLength;
	/// <summary>
	/// Gallery count plus the origin and sink panels; RecoverFromDisturbance walks exactly this
	/// many panels.
	/// </summary>
	private int totalPanels;
	
	/// <summary>
	/// Parallel to pictures: GetFocusedPictureId returns the entry at the focused picture index.
	/// </summary>
	private int[] pictureIds;
	
	private float transitionFactor;
	
	//C'tor.
	public PictureScrollList(GameObject panelForOrigin, GameObject[] panelsForGallery, GameObject panelForSink, Texture2D[] listPictures, int[] pictureIdentificators) {
		// Records each panel's current transform as its resting slot, hides origin and sink by
		// zeroing alpha, makes gallery panels opaque, then assigns pictures; the state stays
		// INVALID until DistributePictures has run, then becomes STILL.
		GameObject tmpGameObject = null;
		Renderer tmpRenderer = null;
		Color tmpColor = Color.clear;
		
		listState = LIST_STATE_INVALID;
		
		originPanel = panelForOrigin;
		originPosition = Vector3.zero;
		originScale = Vector3.one;
		originRenderer = null;
		originPictureIndex = -1;
		originPictureCycle = -1;
		// Without a Renderer the origin panel takes no picture in DistributePictures, so picture 0
		// goes to the first gallery panel instead.
		if(originPanel != null) {
			originPosition = originPanel.transform.position;
			originScale = originPanel.transform.localScale;
			
			originRenderer = originPanel.GetComponent<Renderer>();
			if(originRenderer != null) {
				tmpColor = originRenderer.material.color;
				// The origin starts invisible; it only becomes visible briefly during ShiftNext
				// before fading back out.
				tmpColor.a = 0.0f;
				originRenderer.material.color = tmpColor;
			}
		}
		
		sinkPanel = panelForSink;
		sinkPosition = Vector3.zero;
		sinkScale = Vector3.one;
		sinkRenderer = null;
		sinkPictureIndex = -1;
		sinkPictureCycle = -1;
		if(sinkPanel != null) {
			sinkPosition = sinkPanel.transform.position;
			sinkScale = sinkPanel.transform.localScale;
			
			sinkRenderer = sinkPanel.GetComponent<Renderer>();
			if(sinkRenderer != null) {
				tmpColor = sinkRenderer.material.color;
				tmpColor.a = 0.0f;
				sinkRenderer.material.color = tmpColor;
			}
		}
		
		galleryPanels = panelsForGallery;
		galleryPositions = null;
		galleryScales = null;
		galleryRenderers = null;
		galleryPictureIndex = null;
		galleryPictureCycle = null;
		galleryLength = 0;
		galleryHalfIndex = -1;
		if(galleryPanels != null) {
			galleryLength = galleryPanels.Length;
			if(galleryLength > 0) {
				galleryPositions = new Vector3[galleryLength];
				galleryScales = new Vector3[galleryLength];
				galleryRenderers = new Renderer[galleryLength];
				galleryPictureIndex = new int[galleryLength];
				galleryPictureCycle = new int[galleryLength];
				// Null entries still occupy a slot in every array with zero position and unit
				// scale, so gallery indices stay aligned with panelsForGallery.
				for(int ii=0; ii<galleryLength; ii++) {
					tmpGameObject = galleryPanels[ii];
					if(tmpGameObject != null) {
						galleryPositions[ii] = tmpGameObject.transform.position;
						galleryScales[ii] = tmpGameObject.transform.localScale;
						
						tmpRenderer = tmpGameObject.GetComponent<Renderer>();
						galleryRenderers[ii] = tmpRenderer;
						if(tmpRenderer != null) {
							tmpColor = tmpRenderer.material.color;
							// Gallery panels start opaque; DistributePictures turns off those that
							// land past the end of the list.
							tmpColor.a = 1.0f;
							tmpRenderer.material.color = tmpColor;
						}
					}
					else {
						galleryPositions[ii] = Vector3.zero;
						galleryScales[ii] = Vector3.one;
						galleryRenderers[ii] = null;						
					}
					galleryPictureIndex[ii] = -1;
					galleryPictureCycle[ii] = -1;
				}
				galleryHalfIndex = Mathf.FloorToInt(galleryLength / 2.0f);
			}
		}
		
		pictures = listPictures;
		// Set by DistributePictures; it stays 0 when listPictures is null or empty, which blocks
		// every shift.
		picturesLength = 0;
		totalPanels = galleryLength + 2;
		
		pictureIds = pictureIdentificators;
		
		transitionFactor = DEFAULT_TRANSITION_FACTOR;
		
		DistributePictures();
		
		listState = LIST_STATE_STILL;
	}
	
	/// <summary>
	/// Hands out pictures in the order origin, gallery slots, sink, advancing the index and
	/// wrapping to 0 with cycle + 1 past the end; panels without a Renderer are skipped and consume
	/// no picture. With 5 pictures and 3 gallery panels: origin 0, gallery 1, 2, 3, sink 4, all on
	/// cycle 1, so picture 2 is focused. With 2 pictures, gallery slot 0 gets index 1 and the next
	/// two slots land on cycle 2 and turn transparent.
	/// </summary>
	private void DistributePictures() {
		Renderer tmpRenderer = null;
		int index = -1;
		int cycle = -1;
		Color tmpColor = Color.black;
		
		if(pictures != null) {
			picturesLength = pictures.Length;
			if(picturesLength > 0) {
				index = 0;
				cycle = 1;
				
				//First we assign to origin panel the first picture.
				if(originRenderer != null) {
					originRenderer.material.SetTexture("_MainTex", pictures[index]);
					originPictureIndex = index;
					originPictureCycle = cycle;
					index++;
					if(index >= picturesLength) {
						index = 0;
						cycle++;
					}
				}
				
				//Then we assign to gallery panels the first pictures themselves.
				if(galleryRenderers != null && galleryPictureIndex != null && galleryPictureCycle != null) {
					for(int ii=0; ii<galleryRenderers.Length; ii++) {
						tmpRenderer = galleryRenderers[ii];
						if(tmpRenderer != null) {
							// Only first-pass pictures are drawn; later cycles keep their old
							// texture and go transparent so no picture appears twice.
							if(cycle == 1) {
								tmpRenderer.material.SetTexture("_MainTex",pictures[index]);
							}
							else {
								tmpColor = tmpRenderer.material.color;
								tmpColor.a = 0.0f;
								tmpRenderer.material.color = tmpColor;
							}
							if(ii < galleryPictureIndex.Length) {
								galleryPictureIndex[ii] = index;
							}
							if(ii < galleryPictureCycle.Length) {
								galleryPictureCycle[ii] = cycle;
							}
							index++;
							if(index >= picturesLength) {
								index = 0;
								cycle++;
							}
						}
					}
				}
				
				//We finally assign the last picture to the sink panel.
				if(sinkRenderer != null) {
					// The sink records its index and cycle even when it gets no texture, so later
					// shifts can step from there.
					if(cycle == 1) {
						sinkRenderer.material.SetTexture("_MainTex",pictures[index]);
					}
					sinkPictureIndex = index;
					sinkPictureCycle = cycle;
				}	
			}
		}
	}
	/// <summary>
	/// Moves every panel one picture forward, wrapping an index to 0 with cycle + 1. Unless
	/// immediately is true, each panel is then placed at the slot that showed its new picture, so
	/// nothing seems to jump, and UpdateState slides it back: gallery slot i starts at slot i + 1,
	/// the origin starts at gallery slot 0 and fades out, and the last gallery panel starts at the
	/// sink transparent and fades in. With immediately true only textures and gallery alphas change
	/// and the state stays STILL.
	/// </summary>
	public void ShiftNext(bool immediately = false) {
		Renderer tmpRenderer = null;
		GameObject tmpGameObject = null;
		int tmpIndex = -1;
		int tmpCycle = -1;
		Color tmpColor = Color.black;
		bool tmpFlag = false;
		
		if(!ShiftNextAllowed()) {
			Debug.Log("Debug : PictureScrollList : shifting to next element unallowed.");
			return;
		}
		// The state changes before the panels do, so a second call before UpdateState finishes is
		// rejected by ShiftNextAllowed.
		if(!immediately) {
			listState = LIST_STATE_SHIFTING_NEXT;
		}
		
		//First we advance in origin panel and recycle if necessary.
		if(originPanel != null && originRenderer != null) {
			originPictureIndex++;
			if(originPictureIndex >= picturesLength) {
				originPictureIndex = 0;
				originPictureCycle++;
			}
			originRenderer.material.SetTexture("_MainTex", pictures[originPictureIndex]);
			if(!immediately) {
				if(galleryPositions != null && galleryScales != null) {
					if(galleryPositions.Length > 0 && galleryScales.Length > 0) {
						// Gallery slot 0 showed this picture a moment ago, so starting here lets
						// it glide back to the origin slot; the sink is the fallback when there is
						// no gallery.
						originPanel.transform.position = galleryPositions[0];
						originPanel.transform.localScale = galleryScales[0];
					}
					else {
						originPanel.transform.position = sinkPosition;
						originPanel.transform.localScale = sinkScale;
					}
				}
				else {
					originPanel.transform.position = sinkPosition;
					originPanel.transform.localScale = sinkScale;
				}
				
				tmpColor = originRenderer.material.color;
				// Visible only on the first pass; RecoverFromDisturbance then fades it toward 0.
				tmpColor.a = (originPictureCycle == 1 ? 1.0f : 0.0f);
				originRenderer.material.color = tmpColor;
			}
		}
		
		//Second we advance in gallery panels and recycle if necessary.
		if(galleryPanels != null && galleryRenderers != null && galleryPictureIndex != null && galleryPictureCycle != null) {
			for(int ii=0; ii<galleryPanels.Length; ii++) {
				tmpGameObject = galleryPanels[ii];
				if(tmpGameObject != null && ii < galleryRenderers.Length) {
					tmpRenderer = galleryRenderers[ii];
					if(tmpRenderer != null && ii < galleryPictureIndex.Length && ii < galleryPictureCycle.Length) {
						tmpIndex = galleryPictureIndex[ii];
						tmpCycle = galleryPictureCycle[ii];
						
						tmpIndex++;
						if(tmpIndex >= picturesLength) {
							tmpIndex = 0;
							tmpCycle++;
						}
						tmpRenderer.material.SetTexture("_MainTex", pictures[tmpIndex]);
						// The last gallery panel takes over a picture that was on the hidden sink,
						// so it starts transparent and fades in.
						if(ii == (galleryPanels.Length-1) && !immediately) {
							tmpColor = tmpRenderer.material.color;
							tmpColor.a = 0.0f;
							tmpRenderer.material.color = tmpColor;
						}
						else {
							tmpColor = tmpRenderer.material.color;
							tmpColor.a = (tmpCycle == 1 ? 1.0f : 0.0f);
							tmpRenderer.material.color = tmpColor;						
						}
						
						galleryPictureIndex[ii] = tmpIndex;
						galleryPictureCycle[ii] = tmpCycle;
						
						if(!immediately) {
							tmpFlag = false;
							if(ii < (galleryPanels.Length-1)) {
								if(galleryPositions != null && galleryScales != null) {
									if(((ii+1) < galleryPositions.Length) && ((ii+1) < galleryScales.Length)) {
										tmpGameObject.transform.position = galleryPositions[ii+1];
										tmpGameObject.transform.localScale = galleryScales[ii+1];
									}
									else {
										tmpFlag = true;
									}
								}
								else {
									tmpFlag = true;
								}
							}
							else {
								// The last slot has no i + 1 neighbour, so it starts from the
								// sink's transform.
								tmpFlag = true;
							}
							
							if(tmpFlag) {
								tmpGameObject.transform.position = sinkPosition;
								tmpGameObject.transform.localScale = sinkScale;
								
								tmpColor = tmpRenderer.material.color;
								tmpColor.a = 0.0f;
								tmpRenderer.material.color = tmpColor;
							}
						}
					}
				}				
			}
		}
		
		//Third and finally we advance in sink panel and recycle if necessary.
		if(sinkRenderer != null) {
			// The sink only changes texture and keeps its position and alpha.
			sinkPictureIndex++;
			if(sinkPictureIndex >= picturesLength) {
				sinkPictureIndex = 0;
				sinkPictureCycle++;
			}
			sinkRenderer.material.SetTexture("_MainTex", pictures[sinkPictureIndex]);
		}
	}
	
	/// <summary>
	/// True only while STILL and the focused slot holds a first-pass picture that is not the last
	/// one, so focus stops on the final picture instead of wrapping. With 5 pictures, focus on
	/// index 3 allows one more shift and focus on index 4 blocks it. The cycle stays -1 if the
	/// cycle array is too short, which still passes cycle &lt;= 1.
	/// </summary>
	public bool ShiftNextAllowed() {
		int index = -1;
		int cycle = -1;
		
		if(listState == LIST_STATE_STILL && galleryPictureIndex != null && galleryPictureCycle != null &&
			galleryHalfIndex > -1 && picturesLength > 0 && galleryPictureIndex.Length > galleryHalfIndex) {
			index = galleryPictureIndex[galleryHalfIndex];
			if(galleryPictureCycle.Length > galleryHalfIndex) {
				cycle = galleryPictureCycle[galleryHalfIndex];
			}
			if(index < (picturesLength - 1) && cycle <= 1) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Mirror of ShiftNext: indices drop by one, wrapping to the last picture with cycle − 1.
	/// Unless immediately is true, gallery slot i starts at slot i − 1, slot 0 starts at the origin
	/// transform transparent and fades in, and the sink starts at the last gallery slot and fades
	/// out toward its own slot. The origin panel only changes texture here.
	/// </summary>
	public void ShiftPrevious(bool immediately = false) {
		Renderer tmpRenderer = null;
		GameObject tmpGameObject = null;
		int tmpIndex = -1;
		int tmpCycle = -1;
		Color tmpColor = Color.black;
		bool tmpFlag = false;
		
		if(!ShiftPreviousAllowed()) {
			Debug.Log("Debug : PictureScrollList : shifting to previous element unallowed.");
			return;
		}
		if(!immediately) {
			listState = LIST_STATE_SHIFTING_PREVIOUS;
		}
		
		//First we diminish in origin panel and recycle if necessary.
		if(originRenderer != null) {
			originPictureIndex--;
			if(originPictureIndex < 0) {
				originPictureIndex = (picturesLength-1);
				originPictureCycle--;
			}
			originRenderer.material.SetTexture("_MainTex", pictures[originPictureIndex]);
		}
		
		//Second we diminish in gallery panels and recycle if necessary.
		if(galleryPanels != null && galleryRenderers != null && galleryPictureIndex != null && galleryPictureCycle != null) {
			for(int ii=0; ii<galleryPanels.Length; ii++) {
				tmpGameObject = galleryPanels[ii];
				if(tmpGameObject != null && ii < galleryRenderers.Length) {
					tmpRenderer = galleryRenderers[ii];
					if(tmpRenderer != null && ii < galleryPictureIndex.Length && ii < galleryPictureCycle.Length) {
						tmpIndex = galleryPictureIndex[ii];
						tmpCycle = galleryPictureCycle[ii];
						
						tmpIndex--;
						if(tmpIndex < 0) {
							tmpIndex = (picturesLength-1);
							tmpCycle--;
						}
						tmpRenderer.material.SetTexture("_MainTex", pictures[tmpIndex]);
						// Slot 0 takes over the picture that was on the hidden origin panel, so it
						// starts transparent.
						if(ii == 0 && !immediately) {
							tmpColor = tmpRenderer.material.color;
							tmpColor.a = 0.0f;
							tmpRenderer.material.color = tmpColor;
						}
						else {
							tmpColor = tmpRenderer.material.color;
							tmpColor.a = (tmpCycle == 1 ? 1.0f : 0.0f);
							tmpRenderer.material.color = tmpColor;						
						}
						
						galleryPictureIndex[ii] = tmpIndex;
						galleryPictureCycle[ii] = tmpCycle;
						
						if(!immediately) {
							tmpFlag = false;
							if(ii > 0) {
								if(galleryPositions != null && galleryScales != null) {
									if(((ii-1) < galleryPositions.Length) && ((ii-1) < galleryScales.Length)) {
										tmpGameObject.transform.position = galleryPositions[ii-1];
										tmpGameObject.transform.localScale = galleryScales[ii-1];
									}
									else {
										tmpFlag = true;
									}
								}
								else {
									tmpFlag = true;
								}
							}
							else {
								tmpFlag = true;
							}
							
							if(tmpFlag) {
								tmpGameObject.transform.position = originPosition;
								tmpGameObject.transform.localScale = originScale;
								
								tmpColor = tmpRenderer.material.color;
								tmpColor.a = 0.0f;
								tmpRenderer.material.color = tmpColor;
							}
						}
					}
				}				
			}
		}
		
		//Third and finally we diminish in sink panel and recycle if necessary.
		if(sinkPanel != null && sinkRenderer != null) {
			sinkPictureIndex--;
			if(sinkPictureIndex < 0) {
				sinkPictureIndex = (picturesLength-1);
				sinkPictureCycle--;
			}
			sinkRenderer.material.SetTexture("_MainTex", pictures[sinkPictureIndex]);
			if(!immediately) {
				if(galleryPositions != null && galleryScales != null) {
					if(galleryPositions.Length > 0 && galleryScales.Length > 0) {
						sinkPanel.transform.position = galleryPositions[galleryPositions.Length-1];
						sinkPanel.transform.localScale = galleryScales[galleryScales.Length-1];
					}
					else {
						sinkPanel.transform.position = originPosition;
						sinkPanel.transform.localScale = originScale;
					}
				}
				else {
					sinkPanel.transform.position = originPosition;
					sinkPanel.transform.localScale = originScale;
				}
				
				tmpColor = sinkRenderer.material.color;
				// The sink now shows what the last gallery slot showed, so it starts with that
				// slot's visibility before fading to 0.
				tmpColor.a = (sinkPictureCycle == 1 ? 1.0f : 0.0f);
				sinkRenderer.material.color = tmpColor;
			}
		}
	}
	
	/// <summary>
	/// True while STILL and the focused picture is past index 0 on the first pass, or on any later
	/// cycle. With 5 pictures, focus on index 1 allows one more shift back to index 0, which then
	/// blocks further ones.
	/// </summary>
	public bool ShiftPreviousAllowed() {
		int index = -1;
		int cycle = -1;
		
		if(listState == LIST_STATE_STILL && galleryPictureIndex != null && galleryPictureCycle != null &&
			galleryHalfIndex > -1 && picturesLength > 0 && galleryPictureIndex.Length > galleryHalfIndex) {
			index = galleryPictureIndex[galleryHalfIndex];
			if(galleryPictureCycle.Length > galleryHalfIndex) {
				cycle = galleryPictureCycle[galleryHalfIndex];
			}
			if(cycle > 1) {
				return true;
			}
			else if(cycle == 1 && index > 0) {
				return true;
			}
		}
		
		return false;
	}
	
	//Sets the component at the right location depending on the applicable processing state. The list goes back
	//to still state when every panel component is placed at the right location.
	public void UpdateState() {
		// Each call advances the animation by one frame's Time.deltaTime, so it must run every
		// frame while shifting; in STILL or INVALID it does nothing.
		switch(listState) {
			case LIST_STATE_SHIFTING_NEXT:
			case LIST_STATE_SHIFTING_PREVIOUS: {
				if(RecoverFromDisturbance()) {
					listState = LIST_STATE_STILL;
				}
			}
			break;
			default:
			break;
		}
	}
	
	/// <summary>
	/// Moves each panel part of the way toward its resting slot: index 0 is the origin, 1 to
	/// galleryLength map to gallery slot index − 1, and the rest is the sink. The target alpha is 0
	/// for origin and sink, and for gallery panels 1 on cycle 1, else 0. Returns true only when
	/// every panel was already in place or snapped this frame.
	/// </summary>
	private bool RecoverFromDisturbance() {
		Vector3 tmpVector0 = Vector3.zero;
		Vector3 tmpVector1 = Vector3.one;
		float tmpFloat0 = 0.0f;
		Vector3 tmpVector2 = Vector3.zero;
		Vector3 tmpVector3 = Vector3.one;
		float tmpFloat1 = 0.0f;
		Color tmpColor = Color.black;
		GameObject tmpGameObject = null;
		Renderer tmpRenderer = null;
		bool resFlag = true;
		Vector3 tmpDistance = Vector3.zero;
		
		for(int ii=0; ii<totalPanels; ii++) {
			// Reset for each panel so that a missing panel or renderer carries no values over from
			// the previous one.
			tmpGameObject = null;
			tmpRenderer = null;
			tmpVector0 = Vector3.zero;
			tmpVector1 = Vector3.one;
			tmpFloat0 = 1.0f;
			tmpVector2 = Vector3.zero;
			tmpVector3 = Vector3.one;
			tmpFloat1 = 1.0f;
			if(ii == 0) {
				//First panel is the origin one.
				tmpGameObject = originPanel;
				if(tmpGameObject != null) {
					tmpVector0 = originPanel.transform.position;
					tmpVector1 = originPanel.transform.localScale;
					tmpRenderer = originRenderer;
					if(tmpRenderer != null) {
						tmpFloat0 = tmpRenderer.material.color.a;
					}
					tmpVector2 = originPosition;
					tmpVector3 = originScale;
					tmpFloat1 = 0.0f;
				}				
			}
			else if(galleryPanels != null && galleryRenderers != null && galleryPictureCycle != null && ii <= galleryLength) {
				tmpGameObject = galleryPanels[ii-1];
				if(tmpGameObject != null) {
					tmpVector0 = tmpGameObject.transform.position;
					tmpVector1 = tmpGameObject.transform.localScale;
					tmpRenderer = galleryRenderers[ii-1];
					if(tmpRenderer != null) {
						tmpFloat0 = tmpRenderer.material.color.a;
					}
					if(galleryPositions != null && galleryScales != null) {
						tmpVector2 = galleryPositions[ii-1];
						tmpVector3 = galleryScales[ii-1];				
					}
					if(galleryPictureCycle[ii-1] == 1) {
						tmpFloat1 = 1.0f;
					}
					else {
						tmpFloat1 = 0.0f;
					}
				}
			}
			else {
				//Last panel is the sink one.
				tmpGameObject = sinkPanel;
				if(tmpGameObject != null) {
					tmpVector0 = tmpGameObject.transform.position;
					tmpVector1 = tmpGameObject.transform.localScale;
					tmpRenderer = sinkRenderer;
					if(tmpRenderer != null) {
						tmpFloat0 = tmpRenderer.material.color.a;
					}
					tmpVector2 = sinkPosition;
					tmpVector3 = sinkScale;
					tmpFloat1 = 0.0f;
				}
			}
			
			//Does the panel needs to be relocated?
			if(tmpGameObject != null && tmpVector0 != tmpVector2) {
				// Lerp by transitionFactor × deltaTime, clamped by Lerp at 1, so the panel covers
				// a fixed fraction of the remaining gap: about 11.7% per frame at 7 and 1/60 s,
				// easing in rather than moving at constant speed.
				tmpGameObject.transform.position = Vector3.Lerp(tmpVector0,tmpVector2,transitionFactor*Time.deltaTime);
				tmpDistance = (tmpGameObject.transform.position - tmpVector2);
				// Within 0.1 units the panel snaps, and scale and alpha jump to their targets so
				// nothing is left half-faded.
				if(Vector3.SqrMagnitude(tmpDistance) < DEFAULT_OFFSET_TOLERANCE) {
					tmpGameObject.transform.position = tmpVector2;
					tmpGameObject.transform.localScale = tmpVector3;
					if(tmpRenderer != null) {
						tmpColor = tmpRenderer.material.color;
						tmpColor.a = tmpFloat1;
						tmpRenderer.material.color = tmpColor;
					}
				}
				else {
					tmpGameObject.transform.localScale = Vector3.Lerp(tmpVector1,tmpVector3,transitionFactor*Time.deltaTime);
					if(tmpRenderer != null) {
						tmpColor = tmpRenderer.material.color;
						// Alpha moves by the same fraction of its remaining gap, since tmpFloat0
						// is the current alpha: fading from 0 to 1 at 0.117 gives 0.117, then
						// about 0.22.
						tmpColor.a = tmpColor.a + transitionFactor*Time.deltaTime*(tmpFloat1-tmpFloat0);
						tmpRenderer.material.color = tmpColor;
					}
					// Any panel still travelling keeps the list shifting for at least one more
					// frame.
					resFlag = false;
				}
			}
		}
		
		return resFlag;
	}
	
	/// <summary>
	/// Returns the texture at the middle gallery slot's index, or null with no gallery, no
	/// pictures, or a slot that kept index -1 because it has no Renderer.
	/// </summary>
	public Texture2D GetFocusedPicture() {
		int tmpIndex = -1;
		
		if(galleryPictureIndex != null && pictures != null && galleryHalfIndex > -1 && galleryPictureIndex.Length > galleryHalfIndex) {
			tmpIndex = galleryPictureIndex[galleryHalfIndex];
			if(tmpIndex > -1 && pictures.Length > tmpIndex) {
				return(pictures[tmpIndex]);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The same focused index the other getters use; -1 when there is no gallery.
	/// </summary>
	public int GetFocusedPictureIndex() {
		if(galleryPictureIndex != null && galleryHalfIndex > -1 && galleryPictureIndex.Length > galleryHalfIndex) {
			return(galleryPictureIndex[galleryHalfIndex]);
		}
		
		return -1;
	}
	
	/// <summary>
	/// Looks up pictureIds by the focused picture index, so the ids must line up with the pictures;
	/// -1 when the index or the id is missing.
	/// </summary>
	public int GetFocusedPictureId() {
		int tmpIndex = -1;
		
		if(galleryPictureIndex != null && pictureIds != null && galleryHalfIndex > -1 && galleryPictureIndex.Length > galleryHalfIndex) {
			tmpIndex = galleryPictureIndex[galleryHalfIndex];
			if(tmpIndex > -1 && pictureIds.Length > tmpIndex) {
				return(pictureIds[tmpIndex]);
			}
		}
		
		return -1;
	}
}
