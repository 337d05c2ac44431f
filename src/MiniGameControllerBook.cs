using UnityEngine;

/// <summary>
/// Book mini-game: keeps two visible page slots (left, right) plus a cloned flipping page whose
/// front and back faces carry the pages being turned. Left shows even-offset pages behind right:
/// right starts at 0 with left at -1, and each flip moves both indices by 2.
/// </summary>
public class MiniGameControllerBook : MiniGameController {

	/* constants */

	// book states
	public const int SMALLEST_BOOK_STATE = 0;
	public const int BOOK_STATE_CLEAR = 0;
	public const int BOOK_STATE_LOADING_PAGES = 1;
	public const int BOOK_STATE_WAITING_FLIP = 2;
	public const int BOOK_STATE_FLIPPING_PAGE = 3;
	public const int BIGGEST_BOOK_STATE = 3;

	// page codes
	public const int SMALLEST_PAGE_CODE = 0;
	/// <summary>
	/// Page codes double as slots in the pageFaces/textPanels/imagePanels/textComponents caches, so
	/// they must stay 0..3 and distinct. Both flip codes share rotator 2, one on its front face,
	/// one on its rear.
	/// </summary>
	public const int PAGE_CODE_LEFT = 0;
	public const int PAGE_CODE_RIGHT = 1;
	public const int PAGE_CODE_FLIP_FRONT = 2;
	public const int PAGE_CODE_FLIP_BACK = 3;
	public const int BIGGEST_PAGE_CODE = 3;

	// page properties
	public const float DEFAULT_PAGE_FADE_SPEED = 0.02f;

	/* inspector fields */

	// graphical items
	public GameObject textPanelModel;
	public GameObject imagePanelModel;
	public GameObject leftPage;
	public GameObject rightPage;
	public Vector3 imageRotationDegrees;
	public Vector3 imagePanelScale;
	public Vector3 textRotationDegrees;
	public Vector3 textPanelScale;

	/* private properties */

	// page objects
	private GameObject flippingPage;
	private RotatingElementInterface[] rotators;
	private GameObject pageFaceModel;
	private GameObject[] pageFaces;
	private GameObject[] textPanels;
	private GameObject[] imagePanels;
	private TextMesh[] textComponents;
	private int totalPages;
	private int leftPageIndex;
	private int rightPageIndex;
	private string[][] lineSets;
	private Texture2D[] images;

	// state-related data
	private int currentState;
	private float pageHeight;
	private int fadingPageCode;
	private float fadeSpeed;
	private bool flippingForward;
	private float openAngle;

	// audio clips
	private AudioClip[] audioClips;
	private bool playingLeftAudio;
	private float currentClipDuration;
	private float currentClipElapsed;

	/* Unity methods */

	// use this for initialization
	protected override void Awake () {

		/* variables */
		
		base.Awake();

		/* prepare selectable controllers and rotators */
		Vector3 iPosition;
		Vector3 iDirection;
		BoxCollider iBoxCollider;
		Vector3 iScale;
		GameObject iImagePanel;
		GameObject iTextPanel;
		Vector3 iImageDirection;
		Vector3 iTextDirection;

		/* group interactors, activate rotation */

		selectionControllers = null;
		flippingPage = null;
		rotators = null;
		
		pageFaceModel = null;
		pageHeight = 0f;
		openAngle = 0f;
		
		if (leftPage != null && rightPage != null) {
			
			selectionControllers = new SelectionController[2];
			selectionControllers[0] = leftPage.GetComponent<SelectionController>();
			selectionControllers[1] = rightPage.GetComponent<SelectionController>();
			
			// build the temporary 'flipping page' item
			iPosition = rightPage.transform.position;				
			iDirection = rightPage.transform.forward;
			// The page-fade speed constant is reused here as a small offset along the page's
			// forward vector, so the clone sits just off the right page rather than coinciding
			// with it.
			iPosition = iPosition + (DEFAULT_PAGE_FADE_SPEED * iDirection);
			flippingPage = (GameObject) Instantiate(rightPage, iPosition, rightPage.transform.rotation);
			flippingPage.SetActive(false);
			
			// pick up the key rotators
			rotators = new RotatingElementInterface[3];
			rotators[0] = leftPage.GetComponent<RotatingElementInterface>();
			rotators[1] = rightPage.GetComponent<RotatingElementInterface>();
			// Rotator order fixes controller indices: 0 = left, 1 = right, 2 = flipping page.
			// SetAsSelected and SetAsRotated compare against these numbers.
			rotators[2] = flippingPage.GetComponent<RotatingElementInterface>();
			
			// configure the flipping page's rotator
			if (rotators[2] != null) {
				rotators[2].SetRotationMode(1);
			}
			
			// determine the page height for adjusting the attachment positions
			iBoxCollider = rightPage.GetComponent<BoxCollider>();
			if (iBoxCollider != null) {

				// Collider size is in local units, so it is multiplied by the transform's y scale
				// to get the page height in world units; e.g. size 2 and scale 0.5 give 1.
				pageHeight = iBoxCollider.size.y;
				iScale = rightPage.transform.localScale;
				pageHeight = pageHeight * iScale.y;

				Debug.Log("Debug : MiniGameControllerBook : " +
				          "pageHeight = " + pageHeight + "."); 
			}
			
			// build a gameObject to use as a model for attachments
			// the model will have a panel for text and a panel for an image facing the text
			pageFaceModel = new GameObject("pageFaceModel");

			// put the attachment model at the origin - we'll move it later
			pageFaceModel.transform.position = Vector3.zero;
			pageFaceModel.transform.rotation = Quaternion.identity;
			pageFaceModel.transform.localScale = new Vector3(1f, 1f, 1f);

			// instantiate the image panel and put it above the text panel
			iImagePanel = (GameObject) Instantiate(imagePanelModel, Vector3.zero, Quaternion.identity);
			// Image panel sits pageHeight/12 above the face centre and the text panel
			// pageHeight/3.6 below; with pageHeight 1.2 that is +0.1 and -0.333.
			iPosition = new Vector3(0f, (pageHeight / 12f), 0f );
			iImagePanel.transform.position = iPosition;
			iImagePanel.transform.rotation = Quaternion.Euler(imageRotationDegrees);
			iImagePanel.transform.localScale = imagePanelScale;
			// Child order matters: the image panel must be child 0 and the text panel child 1,
			// because LoadPage fetches them by GetChild index.
			iImagePanel.transform.parent = pageFaceModel.transform;
			
			// instantiate the text panel and put it below the image panel
			iTextPanel = (GameObject) Instantiate(textPanelModel, Vector3.zero, Quaternion.identity);
			iPosition = new Vector3(0f, -(pageHeight / 3.6f), 0f );
			iTextPanel.transform.position = iPosition;
			iTextPanel.transform.rotation = Quaternion.Euler(textRotationDegrees);
			iTextPanel.transform.localScale = textPanelScale;
			iTextPanel.transform.parent = pageFaceModel.transform;
			
			// The model stays inactive so it is never drawn itself; each loaded face is a clone
			// that is activated in LoadPage.
			pageFaceModel.SetActive(false);
			
			// determine the angle to use in the rotation-mode case
			iImageDirection = -1f * rightPage.transform.right;
			iTextDirection = leftPage.transform.right;
			// openAngle is the angle between the right page's -right and the left page's right
			// vector, i.e. how far a page must turn to go from the right side onto the left.
			openAngle = Vector3.Angle(iImageDirection, iTextDirection);

			Debug.Log("Debug : MiniGameControllerBook : " +
			          "openAngle = " + openAngle + "."); 
		}
		
		/* prep remaining variables */
		
		pageFaces = null;
		textPanels = null;
		imagePanels = null;
		textComponents = null;
		totalPages = 0;
		// -1 means "no page in this slot"; LoadPage treats -1 as unload.
		leftPageIndex = -1;
		rightPageIndex = -1;
		
		lineSets = null;
		audioClips = null;
		images = null;

		currentState = BOOK_STATE_CLEAR;
		fadingPageCode = -1;
		fadeSpeed = DEFAULT_PAGE_FADE_SPEED;
		flippingForward = false;

		playingLeftAudio = false;
		currentClipDuration = 0f;
		currentClipElapsed = 0f;
	}

	/* start game-related interactions by sending objects to the interface controller
	 * Parameters are ignored for the book, as it disables attribute-changing visuals
	 * until a paged is flipped */
	protected override void StartInteractions (bool lockHoveringMaterial=false, bool lockSelectionMaterial=false) {
		
		/* variables */
		
		RotatingElementInterface iInterface;
		
		/* proceed */
		
		base.StartInteractions(true, true);
		
		// put rotator interfaces, and their index, into their corresponding interface controllers
		if (rotators != null) {
			for (int i=0; i<rotators.Length; i++) {
				
				iInterface = rotators[i];
				if (iInterface != null) {				
					iInterface.SetMiniGameController(this, i);
				}
			}
		}
	}

	/* attempt to make all game-related visuals disappear */
	public override void CeaseInteractions () {

		/* disable the cloned flipping page */
		if (flippingPage != null) {
			flippingPage.SetActive(false);
		}

		/* disable all of the existing pages */
		for (int i=0; i<4; i++) {
			// Passing -1 for every page code unloads all four cached faces without building new
			// ones.
			LoadPage(i, -1);
		}

		/* stop audio if necessary */
		if (audioSource != null) {
			audioSource.Stop();
		}
		playingLeftAudio = false;

		/* return to clear state */
		currentState = BOOK_STATE_CLEAR;

		/* carry out the rest of the method */
		base.CeaseInteractions();
	}

	/* update messages from the text database */
	protected override void GetMessagesFromSource () {
		
		/* variables */
		
		TextDatabase iTextDatabase = null;
		
		/* proceed */
		
		// always call the base method
		base.GetMessagesFromSource();

		// load messages as necessary
		if (lineSets == null) {
			iTextDatabase = TextDatabase.GetInstance();
			if (iTextDatabase != null) {
				
				// picture book messages plus possible audio clips and images
				lineSets = iTextDatabase.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);

				if (lineSets != null && lineSets.Length > 0) {
					totalPages = lineSets.Length;
				}

				audioClips = iTextDatabase.GetSounds(TextDatabase.ELEMENT_DIALOGUE);

				images = iTextDatabase.GetIllustrations();
			}
		}

		// set starting indices
		if (totalPages > 0) {
			
			leftPageIndex = -1;
			rightPageIndex = 0;
		}
	}
	
	/* prep messages ready for interface controller */
	protected override void FeedInterfaceMessages () {
		
		/* variables */
		
		int iIndex = -1;
		GameObject iImagePanel = null;
		TextMesh iText = null;
		Color iColor = Color.black;
		Renderer iRenderer = null;
		
		/* show the right page, fading it in */
		
		base.FeedInterfaceMessages();
		
		// Only the opening page (index 0) fades in; the face is built first so the alpha can be
		// zeroed before it is ever drawn at full opacity.
		if (rightPageIndex == 0 && (LoadPage(PAGE_CODE_RIGHT, rightPageIndex) == true)) {
			
			// prepare the right page for fading in
			fadingPageCode = PAGE_CODE_RIGHT;
			iIndex = PAGE_CODE_RIGHT;
			
			// disable visibility of text and image
			if (textComponents != null && textComponents.Length > iIndex) {
				iText = textComponents[iIndex];
				if (iText != null) {					
					iColor = iText.color;
					iColor.a = 0f;
					iText.color = iColor;
				}
			}
			
			if (imagePanels != null && imagePanels.Length > iIndex) {
				iImagePanel = imagePanels[iIndex];
				if (iImagePanel != null) {					
					iRenderer = iImagePanel.GetComponent<Renderer>();
					if (iRenderer != null) {						
						iColor = iRenderer.material.color;
						iColor.a = 0f;
						iRenderer.material.color = iColor;
					}
				}
			}
			
			// also adjust the state tracker
			currentState = BOOK_STATE_LOADING_PAGES;
		}
	}

	/* builds a page using the indicated message code and page index, and attaches it to an attachment rotator */
	private bool LoadPage (int pageCode, int pageIndex) {

		/* variables */

		// for building a page face
		GameObject iFace = null;
		GameObject iText = null;
		GameObject iImagePanel = null;
		TextMesh iTextComponent = null;
		GameObject iOldFace = null;
		GameObject iTextPanel = null;
		GameObject iImagePanelObject = null;
		TextMesh iTextMesh = null;
		Vector3 iPosition = Vector3.zero;
		int i=0;
		string[] iLines = null;
		string iString = string.Empty;
		Texture2D iTexture = null;

		// pickups
		RotatingElementInterface iInterface = null;
		Transform iTransform = null;
		
		// 'smart' data
		int iIndex = -1;
		int iCache = -1;
		bool iIsForFront = true;
		Vector3 iDegrees = Vector3.zero;
		bool iIsForRight = false;
		Renderer iRenderer = null;
		
		/* sanity check */
		if (pageIndex < -1 || pageIndex > totalPages) {
			return false;
		}
		
		/* interpret the page code */
		switch (pageCode) {
		
		case PAGE_CODE_LEFT:
			iIndex = 0;
			iCache = 0;
			break;
			
		case PAGE_CODE_RIGHT:
			iIndex = 1;
			iCache = 1;
			iIsForRight = true;
			break;
			
		case PAGE_CODE_FLIP_FRONT:
			iIndex = 2;
			iCache = 2;
			iIsForRight = true;
			break;
			
		case PAGE_CODE_FLIP_BACK:
			iIndex = 3;
			// Both flip codes share rotator 2 but keep separate cache slots (2 and 3), so front
			// and back faces can exist at once.
			iCache = 2;
			iIsForFront = false;
			iIsForRight = true;
			break;
		}
		
		/* pickup attachment point */
		if (rotators != null && iCache > -1 && iCache < rotators.Length) {
			iInterface = rotators[iCache];
		}
		
		/* create page and attach it to the correct position */
		
		// note: these steps only proceed if the interface was found
		// and the game object is non-null
		if (pageFaceModel != null && iIndex != -1 && iInterface != null) {
			
			// note: only do this part when we are loading (instead of unloading)
			if (pageIndex > -1 && pageIndex < totalPages) {
				
				// create gameObject for page face
				iFace = (GameObject) Instantiate(pageFaceModel, Vector3.zero, Quaternion.identity);
				
				// pickup image
				iTransform = iFace.transform.GetChild(0);
				if (iTransform != null) {
					iImagePanelObject = iTransform.gameObject;
					if (iIsForFront == false) {
						iDegrees = iTransform.rotation.eulerAngles;
						iDegrees.y += 180f;
						// A back face is turned 180 degrees about y so its text and image read
						// correctly once the page has rotated over.
						iTransform.rotation = Quaternion.Euler(iDegrees);
					}
				}
				
				// pickup text panel
				iTransform = iFace.transform.GetChild(1);
				if (iTransform != null) {
					iText = iTransform.gameObject;
					iTextMesh = iText.GetComponent<TextMesh>();
					if (iIsForFront == false) {
						iDegrees = iTransform.rotation.eulerAngles;
						iDegrees.y += 180f;
						iTransform.rotation = Quaternion.Euler(iDegrees);
					}
				}
				
				// adjust the face's rotation to match the original page direction
				if (iIsForRight == true) {
					
					if (rightPage != null) {
						iFace.transform.rotation = rightPage.transform.rotation;
					}
					
				} else {
										
					if (leftPage != null) {
						iFace.transform.rotation = leftPage.transform.rotation;
					}
				}
			}
			
			// sort out page caches
			if (pageFaces == null) {
				
				// Caches are created on first use with all four slots empty, so there is nothing
				// to destroy yet.
				pageFaces = new GameObject[4];
				textPanels = new GameObject[4];
				imagePanels = new GameObject[4];
				textComponents = new TextMesh[4];
				
				for (i=0; i<4; i++) {
					pageFaces[i] = null;
					textPanels[i] = null;
					imagePanels[i] = null;
					textComponents[i] = null;
				}
				
			} else {
				
				// pickup objects to destroy
				iOldFace = pageFaces[iIndex];
				iTextPanel = textPanels[iIndex];
				iImagePanel = imagePanels[iIndex];
				iTextComponent = textComponents[iIndex];
				
				// disconnect current page
				if (iIsForFront == true) {
					// Detach before destroying so the rotator no longer holds the face that is
					// about to be destroyed.
					iInterface.AbandonFrontAttachment();
				} else {
					iInterface.AbandonRearAttachment();
				}
				
				// clear the textComponent if needed
				if (iTextComponent != null) {
					iTextComponent.text = string.Empty;
					textComponents[iIndex] = null;
				}
				
				// destroy the textPanel if needed
				if (iTextPanel != null) {
					Destroy(iTextPanel);
					textPanels[iIndex] = null;
				}
				
				// destroy the imagePanel if needed
				if (iImagePanel != null) {
					Destroy(iImagePanel);
					imagePanels[iIndex] = null;
				}
				
				// destroy the page face if needed
				if (iOldFace != null) {
					Destroy(iOldFace);
					pageFaces[iIndex] = null;
				}
			}
			
			// pass on page objects to caches
			pageFaces[iIndex] = iFace;
			textPanels[iIndex] = iText;
			imagePanels[iIndex] = iImagePanelObject;
			textComponents[iIndex] = iTextMesh;
			
			// load a line of text if necessary
			if (lineSets != null && iTextMesh != null && lineSets.Length > pageIndex) {
				
				iLines = lineSets[pageIndex];
				if (iLines != null) {
					
					iCache = iLines.Length;
					if (iCache > 0) {
						
						// Lines are joined with newlines and no trailing one; e.g. ["a","b","c"]
						// becomes "a\nb\nc".
						for (i=0; i<iCache-1; i++) {
							iString = iString + iLines[i] + "\n";
						}
						iString = iString + iLines[iCache-1];
						
						iTextMesh.text = iString;
					}
				}
			}
			
			// load an image if necessary
			if (images != null && iImagePanelObject != null && images.Length > pageIndex) {
				
				iTexture = images[pageIndex];
				if (iTexture != null) {
					
					iRenderer = iImagePanelObject.GetComponent<Renderer>();
					if (iRenderer != null) {
						
						iRenderer.material.SetTexture("_MainTex", iTexture);
					}
				}
			}

			/* attach the faceModel (which contains the image and textMesh children) to the designated attachment */
			if (iFace != null) {
				iFace.SetActive(true);

				Debug.Log("Debug : MiniGameControllerBook : " +
				          "pageFace angles before attachment = " + iFace.transform.eulerAngles + ".");
				Debug.Log("Debug : MiniGameControllerBook : " +
				          "pageFace scale before attachment = " + iFace.transform.localScale + ".");

				if (iIsForFront == true) {
					iInterface.AttachAtFront(iFace);
				} else {
					iInterface.AttachAtRear(iFace);
				}

				Debug.Log("Debug : MiniGameControllerBook : " +
				          "pageFace angles after attachment = " + iFace.transform.eulerAngles + ".");
				Debug.Log("Debug : MiniGameControllerBook : " +
				          "pageFace scale after attachment = " + iFace.transform.localScale + ".");
			}
			
			// return successfully
			return true;
		}
		
		// on failure, return false
		return false;
	}
	
	/* enables interactive selection behaviors */
	public override void SetAsSelected(bool selected, int controllerIndex) {
		
		/* variables */
		
		RotatingElementInterface iInterface = null;
		
		/* bail quickly if there's a sequence in process */
		if (currentState != BOOK_STATE_WAITING_FLIP) {
			return;
		}
		
		/* determine how to fill in the flipping page */
		
		if (controllerIndex == 0 && leftPageIndex > 0) {
			
			// flip the left page back onto the right
			if (rotators != null && rotators.Length > 2) {
				
				iInterface = rotators[2];
				if (iInterface != null) {
					
					// prepare the model by enabling it, sending in page state, and starting the rotation
					iInterface.Reset();
					// Backward flip: the clone shows the previous page on its front and the
					// current left page on its back, is snapped open onto the left with the first
					// Rotate, then rotated back by -openAngle.
					LoadPage(PAGE_CODE_FLIP_FRONT, leftPageIndex-1);
					LoadPage(PAGE_CODE_FLIP_BACK, leftPageIndex);
					if (flippingPage != null) {
						flippingPage.SetActive(true);
					}
					iInterface.Rotate(openAngle, true, true);
					
					// send in rotation data for invisibility
					iInterface.Rotate(-openAngle, false, false);
					
					// adjust state trackers
					flippingForward = false;
				}
				
				// adjust page index trackers BEFORE rotation occurs
				leftPageIndex = leftPageIndex - 2;
				LoadPage(PAGE_CODE_LEFT, leftPageIndex);
				currentState = BOOK_STATE_FLIPPING_PAGE;
				
			}
			
		} else if (controllerIndex == 1 && rightPageIndex < totalPages - 1) {
			
			// flip the right page over onto the left
			if (rotators != null && rotators.Length > 2) {
				
				iInterface = rotators[2];
				if (iInterface != null) {

					// prepare the model by enabling it, sending in page state, and starting the rotation
					iInterface.Reset();
					LoadPage(PAGE_CODE_FLIP_FRONT, rightPageIndex);
					LoadPage(PAGE_CODE_FLIP_BACK, rightPageIndex+1);
					if (flippingPage != null) {
						flippingPage.SetActive(true);
					}
					iInterface.Rotate(openAngle, true, false);
					flippingForward = true;
				}
				
				// adjust page index trackers BEFORE rotation occurs
				rightPageIndex = rightPageIndex + 2;
				LoadPage(PAGE_CODE_RIGHT, rightPageIndex);
				currentState = BOOK_STATE_FLIPPING_PAGE;
			}
		}

		/* silence audio as needed */
		if (audioSource != null) {
			audioSource.Stop();
		}

	}

	/* shows visual response to being rotated */
	public override void SetAsRotated(int controllerIndex) {

		/* bail quickly if there is no valid state */
		if (controllerIndex != 2 || currentState != BOOK_STATE_FLIPPING_PAGE) {
			return;
		}

		/* carry out procedures depending on what direction the page is flipping */
		if (flippingForward == true) {

			/* adjust the caches and find what new page should go on the left side */
			leftPageIndex += 2;
			// The left slot is refilled with the page that was on the clone's back. The clone is
			// then hidden, since a static page now shows that content.
			LoadPage(0, leftPageIndex);
			
			// remove the flipping page model
			if (flippingPage != null) {
				flippingPage.SetActive(false);
			}
			
			// adjust controller-related tracker
			flippingForward = false;
			
		} else {

			/* adjust the caches and find what new page should go on the right side */
			rightPageIndex -= 2;
			LoadPage(1, rightPageIndex);

			// remove the flipping page model
			if (flippingPage != null) {
				flippingPage.SetActive(false);
			}

		}

		/* prepare to play audio */
		playingLeftAudio = false;
		PlayAudioClip(ChooseAudioToPlay());

		/* return to normal state */
		currentState = BOOK_STATE_WAITING_FLIP;
	}

	protected override void Update () {
		
		// variables
		int iFadingPageIndex = -1;
		TextMesh iText = null;
		GameObject iImagePanel = null;
		Color iColor = Color.black;
		bool iTextDone = false;
		bool iSpriteDone = false;
		Renderer iRenderer = null;
		
		// execute version of update from parent classes
		base.Update();
		
		// continue normally if the object has been initialized
		if (initialized == false || stopped == true) {
			return;
		}
		
		/* proceed based on the state */
		switch (currentState) {
			
		case BOOK_STATE_LOADING_PAGES:
			
			if (fadingPageCode > -1) {
				
				// interpret the page code
				switch (fadingPageCode) {
					
				case PAGE_CODE_LEFT:
					iFadingPageIndex = 0;
					break;
					
				case PAGE_CODE_RIGHT:
					iFadingPageIndex = 1;
					break;
					
				case PAGE_CODE_FLIP_FRONT:
					iFadingPageIndex = 2;
					break;
					
				case PAGE_CODE_FLIP_BACK:
					iFadingPageIndex = 3;
					break;
				}
				
				// fade it
				if (iFadingPageIndex > -1) {
					
					// fade text
					if (textComponents != null && textComponents.Length > iFadingPageIndex) {
						
						iText = textComponents[iFadingPageIndex];
						if (iText != null) {
							
							iColor = iText.color;
							// Alpha rises by fadeSpeed per frame, not per second; at 0.02 a full
							// fade takes about 50 frames. Text and image must both reach 1 before
							// the fade counts as done.
							iColor.a += fadeSpeed;
							
							// see whether to stop fading
							if (iColor.a >= 1) {
								iTextDone = true;
							}
							
							iText.color = iColor;
						}
					}
					
					// fade image 
					if (imagePanels != null && imagePanels.Length > iFadingPageIndex) {
						
						iImagePanel = imagePanels[iFadingPageIndex];
						if (iImagePanel != null) {
							
							iRenderer = iImagePanel.GetComponent<Renderer>();
							if (iRenderer != null) {
								
								iColor = iRenderer.material.color;
								iColor.a += fadeSpeed;
								
								// see whether to stop fading
								if (iColor.a >= 1) {
									iSpriteDone = true;
								}
								
								iRenderer.material.color = iColor;
							}
						}
					}

					// if necessary, check whether to start playing audio
					if (iTextDone && iSpriteDone) {
						
						// trigger audio if this is the first page load, required when game starts
						if (fadingPageCode == PAGE_CODE_RIGHT && rightPageIndex == 0) {
							PlayAudioClip(ChooseAudioToPlay());
						}

						// finish fading
						fadingPageCode = -1;
					}
				}
			}
			
			// check whether to proceed to next state, if necessary
			if (fadingPageCode == -1) {
				currentState = BOOK_STATE_WAITING_FLIP;
			}
			
			break; // end of BOOK_STATE_LOADING_PAGES
		
		case BOOK_STATE_WAITING_FLIP:

			/* track timer for changing audio clips */
			if (playingLeftAudio == true) {

				currentClipElapsed += Time.deltaTime;
				if (currentClipElapsed > currentClipDuration) {
					PlayAudioClip(ChooseAudioToPlay());
				}
			}
			
			break; // end of BOOK_STATE_WAITING_FLIP
		}
	}
	
	/* puts another audio clip into the audioSource based on current page states
	 * return value is chosen audio clip */
	private AudioClip ChooseAudioToPlay () {
		
		/* variables */

		AudioClip iReturnedClip = null;
		
		/* bail quickly if no clips for any page */
		if (audioClips == null) {
			return iReturnedClip;
		}
		
		/* use clips based on current page groupings and navigation state */
		if (playingLeftAudio == true) {

			/* play right audio if it is available */
			if (rightPageIndex > -1 && rightPageIndex < audioClips.Length) {
				iReturnedClip = audioClips[rightPageIndex];
			}
			playingLeftAudio = false;
			
		} else {

			/* play as much left audio as possible */
			if (leftPageIndex > -1 && leftPageIndex < audioClips.Length) {
				iReturnedClip = audioClips[leftPageIndex];
			}
			// Only a real left clip starts the timer; with no left clip the right clip plays
			// directly, and no follow-up is scheduled.
			if (iReturnedClip != null) {
				playingLeftAudio = true;
				
				// compute clip duration
				currentClipDuration = iReturnedClip.length;
				currentClipElapsed = 0f;
				
			} else if (rightPageIndex > -1 && rightPageIndex < audioClips.Length) {
				iReturnedClip = audioClips[rightPageIndex];
			}
		}
		
		return iReturnedClip;
	}
}
