/*
 * A pickup that spins every frame and keeps a spawned billboard on the line from the main camera
 * through it. Awake finds the Player-tagged object and its camera, and creates the billboard only
 * when both the camera and a billboard model exist. When the player enters its trigger, it gives
 * its item code to the player's controller and, if accepted and single-use, destroys itself and
 * the billboard.
 */
using UnityEngine;

public class PickableItem : MonoBehaviour {

    /// <summary>
    /// Degrees added to the Y rotation per frame, so spin speed depends on frame rate: at 60 fps it
    /// turns 36 degrees a second.
    /// </summary>
    public const float ANGLE_STEP_Y = -0.6f;
    public int itemCode;
    public bool providesOnlyOnce;
    public GameObject billboardModel;
    public float billboardDistance;
    private GameObject player;
    private PlayerController playerController;
    private GameObject mainCamera;
    private GameObject billboardObject;
    private BillboardController billboardComponent;
    // Use this for initialization
    void Awake() {
        player = null;
        playerController = null;
        billboardObject = null;
        billboardComponent = null;
        mainCamera = null;
        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null) {
            playerController = player.GetComponent<PlayerController>();
            // Layer 2 is Unity's built-in Ignore Raycast layer.
            this.gameObject.layer = 2;
            mainCamera = playerController.GetMainCamera();
            if (mainCamera != null && billboardModel != null) {
                billboardObject = Instantiate(billboardModel, transform.position, Quaternion.identity) as GameObject;
                billboardComponent = billboardObject.GetComponent<BillboardController>();
                if (billboardComponent != null) {
                    billboardComponent.SetReferenceCamera(mainCamera);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other){
		if(player != null && other.gameObject == player && playerController != null){
			Debug.Log("Debug : PicklableItem : collision with player.");
			// If ObtainItem returns false, the item stays so the player can retry.
			if(playerController.ObtainItem(itemCode, false) && providesOnlyOnce){
				Clear();
			}
		}
	}
	//erase all component and it's associated gameobjects.
	void Clear (){
		if(billboardComponent != null){
			billboardComponent.Destroy();
			billboardComponent = null;
		}
		if(billboardObject != null){
			Destroy(billboardObject);
			billboardObject = null;
		}
        Destroy(this.gameObject);
	}
	// Update is called once per frame
	void Update () {
        Vector3 rot = Vector3.zero, dist = Vector3.zero;
		rot = transform.rotation.eulerAngles;
		rot.y = rot.y + ANGLE_STEP_Y;
		transform.eulerAngles = rot;
		if(mainCamera != null && billboardObject != null){
			// At billboardDistance 1, the billboard sits one unit beyond the item as seen from the
			// camera; negative values put it in front.
			dist = transform.position - mainCamera.transform.position;
			dist.Normalize();
			billboardObject.transform.position = transform.position + billboardDistance * dist;
			if(billboardComponent != null){
				billboardComponent.SetDirectionFromCamera(dist);
			}
		}
	}
}
