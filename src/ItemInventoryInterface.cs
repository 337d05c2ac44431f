/*
 * Sets up the on-screen balloon that frames an item inventory. Awake asks DisplayDepthManager for
 * the balloon's depth and gives content a depth 0.1 beyond it. It then computes a collapsed size
 * of one slot and an expanded size with room for every item code plus two extra slots along the
 * chosen axis. Finally it instantiates the balloon model and hands both sizes, the position and
 * the color to its BalloonExpansible component. The symbol and inventory fields are only reset to
 * null here.
 */
using UnityEngine;

public class ItemInventoryInterface : MonoBehaviour {

	public GameObject balloonExpansibleModel;
	public Color balloonColor;
	public float balloonXRate;
	public float balloonYRate;
	public float slotWidthRate;
	public float slotHeightRate;
	public float slotToContentRate;
	public GameObject textureObjectModel;
	public Texture2D inventorySymbol;
	public Texture2D openInventorySymbol;
	public Texture2D separatorSymbol;
	public Texture2D[] itemAbsenceSymbols;
	public Texture2D[] itemPresenceSymbols;
	public Texture2D[] itemSelectionSymbols;
	public int[] itemCodeHash;
	public bool verticalExpansion;

	private GameObject balloonObject;
	private BalloonExpansible balloon;

	private float balloonDepth;

	private float contentDepth;

	private ItemInventory inventory;

	private GameObject inventorySymbolObject;
	private GUITexture inventorySymbolComponent;
	private GameObject separatorSymbolObject;
	private GUITexture separatorSymbolComponent;

	private GameObject[] itemSymbolObjects;
	private GUITexture[] itemSymbolComponents;

	private Rect minBalloonRect;
	private Rect maxBalloonRect;

	void Awake () {
	
		Vector3 balloonPosition = new Vector3();

		// The depth comes from DisplayDepthManager for element 1. Adding 0.1 gives content its own
		// depth, separate from the balloon's.
		balloonDepth = DisplayDepthManager.GetElementDepth( 1 );
		contentDepth = balloonDepth + 0.1f;

		balloonPosition = new Vector3( balloonXRate, balloonYRate, balloonDepth );


		inventory = null;

		inventorySymbolObject = null;
		inventorySymbolComponent = null;
		separatorSymbolObject = null;
		separatorSymbolComponent = null;

		itemSymbolObjects = null;
		itemSymbolComponents = null;

		// The collapsed rect covers exactly one slot, anchored at the balloon's x and y rates. It
		// also serves as the expanded rect when there are no item codes.
		minBalloonRect = new Rect( balloonXRate, balloonYRate, slotWidthRate, slotHeightRate );
		maxBalloonRect = minBalloonRect;
		// The expanded size adds two slots to the item count along one axis. For example, 3 item
		// codes with slotWidthRate 0.05 and horizontal expansion give a width of 0.05 * 5 = 0.25.
		// A null or empty itemCodeHash keeps the collapsed size.
		if( itemCodeHash != null && itemCodeHash.Length > 0 ){

			if( ! verticalExpansion ){
				maxBalloonRect = new Rect( balloonXRate, balloonYRate, slotWidthRate*( itemCodeHash.Length + 2 ), slotHeightRate );
			}
			else{
				maxBalloonRect = new Rect( balloonXRate, balloonYRate, slotWidthRate, slotHeightRate*( itemCodeHash.Length + 2 ) );
			}
		}

		if( balloonExpansibleModel != null ){

			// The model is instantiated at the origin; its real placement comes from
			// balloonPosition in SetBalloonProperties. If the model lacks a BalloonExpansible
			// component, no sizes are applied.
			balloonObject = Instantiate( balloonExpansibleModel, new Vector3(), Quaternion.identity ) as GameObject;
			balloon = balloonObject.GetComponent<BalloonExpansible>();
			if( balloon != null ){

				balloon.SetExpandedRates( maxBalloonRect.width, maxBalloonRect.height );
				balloon.SetBalloonProperties( balloonPosition, minBalloonRect.width, minBalloonRect.height, balloonColor, 0 );
			}
		}
	}
}
