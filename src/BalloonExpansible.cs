using UnityEngine;

/* This type of balloon can grow from a small balloon to a big balloon and remembers the dimensions of the small balloon */

public class BalloonExpansible : BalloonGeneric
{
    // Size of the expanded baloon
    // If one of these value are 0, it means the balloon will never expand
    protected float balloonWidthRateLarge;
    protected float balloonHeightRateLarge;

    public BalloonExpansible()
    {
    }

    protected override void Awake()
    {
        // should be called before initializing components
        balloonWidthRateLarge = 0f;
        balloonHeightRateLarge = 0f;

        base.Awake();
    }    
    
    public virtual void SetExpandedRates(float expandedWidthRate, float expandedHeightRate) {
        // Expanded balloon dimensions
        balloonWidthRateLarge = expandedWidthRate;
        if (balloonWidthRateLarge < 0f)
            balloonWidthRateLarge = 0f;
        balloonHeightRateLarge = expandedHeightRate;
        if (balloonHeightRateLarge < 0f)
            balloonHeightRateLarge = 0f;
    }
    
    // Specific methods for this 'expansible' type of balloon
    public override void SetBalloonProperties(Vector3 anchorRates, float widthRate, float heightRate, Color newColor, int newDecorationStyle = 0) {
        // Receives anchor rates, and width, height rates
        // Immediately sets the small balloon (no growth)

        base.SetBalloonProperties(anchorRates, widthRate, heightRate, newColor, newDecorationStyle);

        // Components must exist before the current rect is set and pushed to them.
        InitializeBalloonComponents();

        // The balloonRect variable is updated (current balloon rect)
        currentBalloonRect = minBalloonRect;

        UpdateBalloonComponents();
        Debug.Log("Debug : BalloonExpansible : balloon properties set.");
    }
    
    protected override void SetPixelDimensions() {
        // A zero expanded rate on either axis means no expansion, and the generic dimensions
        // apply. SetExpandedRates clamps negative rates to zero, so they land here too.
        if (balloonWidthRateLarge == 0f || balloonHeightRateLarge == 0f) {
            // if balloon never expands, use the generic SetPixelDimensions
            base.SetPixelDimensions();
        }
        else {
            // Update small balloon
            minBalloonRect = new Rect(balloonAnchorRates.x * Screen.width, balloonAnchorRates.y * Screen.height,
                balloonWidthRate * Screen.width, balloonHeightRate * Screen.height);
            // Update large balloon
            maxBalloonRect = new Rect(balloonAnchorRates.x * Screen.width, balloonAnchorRates.y * Screen.height,
                balloonWidthRateLarge * Screen.width, balloonHeightRateLarge * Screen.height);
            // Growth speeds between the small and the large balloon
            balloonWidthSpeed = balloonGrowthSpeed * (maxBalloonRect.width - minBalloonRect.width);
            balloonHeightSpeed = balloonGrowthSpeed * (maxBalloonRect.height - minBalloonRect.height);
        }
    }

    override public void StartBalloonOpening() {
        // Not supported by this class, use the expansion method instead
    }

    public virtual void StartBalloonExpansion() {
        // Make the balloon expand and display its content
        if (!balloonOpen && balloonSet) {
            balloonFinished = false;
            balloonClosing = false;
            balloonOpening = true;
            interactionLocked = true;
        }
    }

    override public void StartBalloonClosure() {
        // Not supported by this class, use the shrinking method instead
    }

    public virtual void StartBalloonShrinking() {
        // Make the balloon shrinking and hiding its content
        if (balloonOpen)
            EmptyBalloon(true);
        balloonOpen = false;
        balloonOpening = false;
        balloonClosing = true;
        contentAppearing = false;
        interactionLocked = true;
    }

    override protected void FinalizeBalloonComponents() {
        // The balloon always rests at its small size, never hidden, once a closure finishes.
        currentBalloonRect = minBalloonRect;
        UpdateBalloonComponents();
    }

    override public void AbortBalloon()
    {
        // Abort the balloon : make it shrink
        StartBalloonShrinking();
        // Passing true completes the shrink at once instead of animating it.
        AdvanceBalloonClosure(true);  // finishes immediately the balloon
    }

    override public bool ContainsMouse() {
        // Return true if the mouse position intersectes the balloon
        float x = 0;
        float y = 0;
        Rect rect = currentBalloonRect;
        Texture2D text = null;
        if (balloonSet) {
            if (marginTopComponent != null) {
                text = (Texture2D) marginTopComponent.texture;
                if (text != null) {
                    rect.y += text.height;
                    rect.height += text.height;
                }
            }
            if (marginLeftComponent != null) {
                text = (Texture2D) marginLeftComponent.texture;
                if (text != null) {
                    // The left margin moves the left edge outward, so the width grows by the same
                    // amount to keep the right edge where it was.
                    rect.x -= text.width;
                    rect.width += text.width;
                }
            }
            if (marginRightComponent != null) {
                text = (Texture2D) marginRightComponent.texture;
                if (text != null) {
                    rect.width += text.width;
                }
            }
            if (marginBottomComponent != null) {
                text = (Texture2D) marginBottomComponent.texture;
                if (text != null) {
                    rect.height += text.height;
                }
            }
            
            x = Input.mousePosition.x;
            y = Input.mousePosition.y;
            // The hit test treats rect.y as the top edge and extends downward, since
            // Input.mousePosition has its origin at the bottom-left. That is why the top margin
            // raises y while also adding height.
            if (x >= rect.x && x <= rect.x + rect.width && y <= rect.y && y >= rect.y - rect.height) {
                // inside the balloon
                return true;
            }
        }
        return false;
    }

}
