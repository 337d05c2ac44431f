using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the speech, status and exit balloons of a mini game in one of seven layouts; subclasses
/// add a menu through the virtual menu methods further down.
/// </summary>
public class MiniGameInterface : MonoBehaviour
{

  // DEFINITION OF BALLOON SCHEMES

  // null balloon schemes
  public const int SMALLEST_SCHEME = 0;

  // balloon schemes with two columns
  public const int SCHEME_SPEECH_TOP = 0;
  /// <summary>
  /// Schemes 0 to 5 place one balloon across the top and one or two balloons along the bottom, with
  /// the exit balloon always in the bottom row.
  /// </summary>
  public const int SCHEME_SPEECH_TOP_NO_STATUS = 1;
  public const int SCHEME_SPEECH_BOTTOM_NO_STATUS = 2;
  public const int SCHEME_STATUS_TOP = 3;
  public const int SCHEME_STATUS_TOP_NO_SPEECH = 4;
  public const int SCHEME_STATUS_BOTTOM_NO_SPEECH = 5;

  // null balloon schemes
  public const int SCHEME_NO_SPEECH_NO_STATUS = 6; // default, no style

  /// <summary>
  /// SetScheme clamps every requested index into SMALLEST_SCHEME..BIGGEST_SCHEME, so out-of-range
  /// values fall back to 0 or 6.
  /// </summary>
  public const int BIGGEST_SCHEME = 6;


  // DEFINITION OF CONSTANTS TO UNDERLYING DISTRIBUTION

  public const float SCREEN_TO_BALLOON_RATE = 0.03f; // percentage of the screen between a balloon border and the nearest screen border
  /// <summary>
  /// All rates are fractions of the screen size, so the layout scales with resolution.
  /// </summary>
  public const float UPPER_HEIGHT_RATE = 0.15f; // percentage of the screen overall height set for the upper balloon
  public const float LOWER_HEIGHT_RATE = 0.09f; // percentage of the screen overall height set for the lower balloon(s)
  /// <summary>
  /// With the default margin of 0.03, the exit balloon gets the rest of the bottom row: 1 - 3 *
  /// 0.03 - 0.75 = 0.16.
  /// </summary>
  public const float LOWER_WIDTH_RATE = 0.75f; // percentage of the screen overall width set for the left bottom balloon in schemes with 2 columns


  // DEFINITION OF GAME OBJECT MEMBERS

  // model of children object, that implement the balloon text component
  public GameObject balloonTextModel;

  // color of balloon window; assuming all balloons have the same color
  public Color balloonsColor;

  // editor selected flags
  public bool verticalInvertion; // flags wether the scheme has the balloon(s) at the bottom of the screen or in a column; defaults to true
  /// <summary>
  /// These three flags are read only once, in Awake, to choose the starting scheme.
  /// </summary>
  public bool hasSpeech; // flags wether the interface has a balloon for speech description; defaults to false
  public bool hasStatus; // flags wether the interface has a balloon for status description; defaults to false
    // note that the exit balloon is mandatory


  // OBJECT AND PARAMETER STATE


  // actual game objects and components for balloons
  private GameObject speechObject;
  /// <summary>
  /// Each balloon object is paired with its BalloonText component, and both are dropped together in
  /// ClearSchemeBalloons.
  /// </summary>
  private GameObject statusObject;
  private GameObject exitObject;
  private BalloonText speech;
  private BalloonText status;
  private BalloonText exit;

  // parameters for balloons
  private Vector3 speechAnchorRates;
  /// <summary>
  /// The anchor x and y are screen rates and z is the balloon depth.
  /// </summary>
  private Vector3 statusAnchorRates;
  private Vector3 exitAnchorRates;
  private float speechWidthRate;
  private float speechHeightRate;
  private float statusWidthRate;
  private float statusHeightRate;
  private float exitWidthRate;
  private float exitHeightRate;

  // actual distribution scheme
  private int currentScheme;


  // DEFAULT UNDERLYING DISTRIBUTION AND APPARENCE STATE

  // possibly modigifed after initialization, before our interface is taken on-line, wherever new schemes are apply
  // some derived members wethers the width for a balloon is relevant or not are not affected (it's safe to use them during whole run-time)
  // however, a redundant condition check could be made to accelerate deltaTime updates

  // balloons are separated by a border from the screen, constant across all interface balloons but margins
  private float screenToBalloonRate;

  // width (equal for all balloons) for the upper balloon in schemes with two colummns
  private float upperWidthRate;

  // height for the upper balloon (singleton column schemes) or bottom balloon (two-column schemes)
  private float upperHeightRate;

  // height (equal for all lower balloons) for the bottom balloon(s)
  private float lowerHeightRate;

  // width of the left bottom balloon(s) in schemes with two columns, besides the exit one; null width implies his widht is same as of the exit balloon
  private float lowerWidthRate;

  // depth of the balloon windows; assuming all balloons have the same depth
  // from Display_Depth_Manager
  private float balloonDepth;


    // NON-EDITABLE GENERAL MiniGame MEMBERS

  // parent mini game controler
  protected MiniGameController controller;

  // index of selected screen proportional mode (set by the controller)
  protected int screenProportionMode;


  /*
    SUB-SECTION:
      Access
  */

  // called from editor only (and to others at Awake)

  // initialize default underlying distribution and appearance state
  protected virtual void Awake()
  {
    // Awake resets all state before choosing a scheme, because SetScheme reads and overwrites
    // these fields.
    int index = 0;

    // initialize actual object members
    speechObject = null;
    statusObject = null;
    exitObject = null;

    speech = null;
    status = null;
    exit = null;

    // initialize actual objects parameters
    speechAnchorRates = new Vector3( 0.0f, 0.0f, 0.0f);
    statusAnchorRates = new Vector3( 0.0f, 0.0f, 0.0f);
    exitAnchorRates = new Vector3( 0.0f, 0.0f, 0.0f);

    speechWidthRate = 0.0f;
    speechHeightRate = 0.0f;
    statusWidthRate = 0.0f;
    statusHeightRate = 0.0f;
    exitWidthRate = 0.0f;
    exitHeightRate = 0.0f;

    // modify default scheme in part
    currentScheme = -1;

    // set flat default distribution values;
    // all of them are retrievable at run-time only from outer class
    screenToBalloonRate = SCREEN_TO_BALLOON_RATE;
    // The margin is capped below 0.5 so that the full width 1 - 2 * margin stays positive; for
    // example, a margin of 0.45 leaves 0.1. Negative margins are not clamped.
    if( screenToBalloonRate >= 0.5f)
    {
      screenToBalloonRate = 0.45f;
    }

    upperWidthRate = 1.0f - ( 2.0f * screenToBalloonRate);
    upperHeightRate = UPPER_HEIGHT_RATE;
    lowerHeightRate = LOWER_HEIGHT_RATE;
    lowerWidthRate = LOWER_WIDTH_RATE;
    // A negative lower width is raised to 0, and a zero status width later means no balloon is
    // created.
    if( lowerWidthRate < 0.0f)
    {
      lowerWidthRate = 0.0f;
    }

    // bottom balloon depth

    balloonDepth = DisplayDepthManager.GetElementDepth( 4);

    // set either the default schemes or the one selected in editor by the overriding child class

    index = SCHEME_NO_SPEECH_NO_STATUS;
    // With verticalInvertion, status takes the top slot whenever it exists; without it, speech
    // does.
    if( verticalInvertion)
    {
      if( hasStatus)
      {
        if( hasSpeech)
        {
          index = SCHEME_STATUS_TOP;
        }
        else
        {
          index = SCHEME_STATUS_TOP_NO_SPEECH;
        }
      }
      else
      {
        if( hasSpeech)
        {
          // Speech alone goes in the bottom row, because the top slot is reserved for status in
          // this branch.
          index = SCHEME_SPEECH_BOTTOM_NO_STATUS;
        }
        else
        {
          index = SCHEME_NO_SPEECH_NO_STATUS;
        }
      }
    }
    else
    {
      if( hasSpeech)
      {
        if( hasStatus)
        {
          index = SCHEME_SPEECH_TOP;
        }
        else
        {
          index = SCHEME_SPEECH_TOP_NO_STATUS;
        }
      }
      else
      {
        if( hasStatus)
        {
          index = SCHEME_STATUS_BOTTOM_NO_SPEECH;
        }
        else
        {
          index = SCHEME_NO_SPEECH_NO_STATUS;
        }
      }
    }

    // This call builds the balloons immediately, so balloonTextModel must already be assigned when
    // Awake runs.
    SetScheme( index);

    // initialize actual controller member
    controller = null;

    // default value for screen proportional mode
    screenProportionMode = 0;
  }


    // available to configure controller's balloon(s) distribution scheme

  // providing new underlying distribution parameters before interface to be taken online, setting according sizes that remain applied for posterior scheme changes
  // parameter have the same meaning as we see below
  // new out-of-bounds quantities are prohibited
  public void ChangeDefaultSchemeRates( float screenToBalloon, float upperHeight, float lowerHeight, float lowerWidth)
  {
    // These rates only take effect at the next SetScheme call; balloons that already exist keep
    // their old layout.
    screenToBalloonRate = screenToBalloon;
    if( screenToBalloonRate >= 0.5f)
    {
      screenToBalloonRate = 0.45f;
    }

    // This is the same margin cap and width derivation as in Awake. With a margin of 0.03 the
    // width is 0.94.
    upperWidthRate = 1.0f - ( 2.0f * screenToBalloonRate);
    upperHeightRate = upperHeight;
    lowerHeightRate = lowerHeight;
    lowerWidthRate = lowerWidth;
    if( lowerWidthRate < 0.0f)
    {
      lowerWidthRate = 0.0f;
    }
  }

  // set the components for a new balloon scheme, when running or prior to it running
  public virtual void SetScheme( int newScheme)
  {
    float speechWidth = 0.0f;
    float statusWidth = 0.0f;

    // Existing balloons are destroyed first, so every call instantiates fresh balloon objects from
    // the model.
    bool speechRequired = true;
    bool statusRequired = true;
    bool exitRequired = true;

    // first delete any balloon if existing already
    ClearSchemeBalloons();

    // clamp new index
    if( newScheme < SMALLEST_SCHEME)
    {
      newScheme = SMALLEST_SCHEME;
    }
    if( newScheme > BIGGEST_SCHEME)
    {
      newScheme = BIGGEST_SCHEME;
    }

    // parameters that are independent of actual scheme
    // ballootDepth and balloonsColor have been already set previously

    // set component for individual balloons 

    // prepare underlying distribution width values
    switch( newScheme)
    {
    // speechWidth is the width for the top slot and statusWidth is the width for the bottom-left
    // slot, whichever balloon ends up in each.
    case SCHEME_SPEECH_TOP:
    case SCHEME_STATUS_TOP:
    default:
      speechWidth = upperWidthRate;
      statusWidth = lowerWidthRate;
      break;

    case SCHEME_SPEECH_BOTTOM_NO_STATUS:
    case SCHEME_STATUS_BOTTOM_NO_SPEECH:
    case SCHEME_NO_SPEECH_NO_STATUS:
      // A top width of 0 means the scheme has no top balloon.
      speechWidth = 0.0f;
      statusWidth = lowerWidthRate;
      break;

    case SCHEME_SPEECH_TOP_NO_STATUS:
    case SCHEME_STATUS_TOP_NO_SPEECH:
      speechWidth = upperWidthRate;
      statusWidth = 0.0f;
      break;
    }

    // balloons
    switch( newScheme)
    {
    // In this group, speech uses the top slot and status uses the bottom-left slot.
    case SCHEME_SPEECH_TOP:
    case SCHEME_SPEECH_TOP_NO_STATUS:
    case SCHEME_STATUS_BOTTOM_NO_SPEECH:
    case SCHEME_NO_SPEECH_NO_STATUS:
    default:
      
      // speech should be available in this scheme

      speechHeightRate = upperHeightRate;
      speechWidthRate = speechWidth;
      speechAnchorRates = new Vector3(
        screenToBalloonRate,
        1.0f - screenToBalloonRate,
        balloonDepth);

      // status should be available in this scheme

      statusHeightRate = lowerHeightRate;
      // The local statusWidth stays lowerWidthRate here, so the exit balloon keeps its narrow
      // right-hand position even though no status balloon is created.
      if( newScheme == SCHEME_NO_SPEECH_NO_STATUS)
      {
        statusWidthRate = 0.0f;
      }
      else
      {
        statusWidthRate = statusWidth;
      }
      statusAnchorRates = new Vector3(
        screenToBalloonRate,
        screenToBalloonRate + lowerHeightRate,
        balloonDepth);

      // exit should be available in this scheme

      exitHeightRate = lowerHeightRate;
      if( statusWidth > 0.0f)
      {
        // if there is room for the status balloon without overlapping the exit one, do it

        exitWidthRate = 1.0f - ( 3.0f * screenToBalloonRate) - statusWidth;
        // A lower width wider than the screen allows would give a negative width; it is clamped to
        // 0, which suppresses the exit balloon.
        if( exitWidthRate < 0.0f)
        {
          exitWidthRate = 0.0f;
        }
        exitAnchorRates = new Vector3(
          2.0f * screenToBalloonRate + statusWidth,
          screenToBalloonRate + lowerHeightRate,
          balloonDepth);
      }
      // otherwise make the exit balloon to occupy the margin to increase it visibility
      else
      {
        // The exit balloon spans the full row, 1 - 2 * 0.03 = 0.94, when no balloon sits to its
        // left.
        exitWidthRate = 1.0f - ( 2.0f * screenToBalloonRate);
        exitAnchorRates = new Vector3(
          screenToBalloonRate,
          screenToBalloonRate + lowerHeightRate,
          balloonDepth);
      }

      break;

    // In this group, status takes the top slot and speech takes the bottom-left slot, so the two
    // local widths are swapped between them.
    case SCHEME_SPEECH_BOTTOM_NO_STATUS:
    case SCHEME_STATUS_TOP:
    case SCHEME_STATUS_TOP_NO_SPEECH:

      // status should be available in this scheme

      statusHeightRate = upperHeightRate;
      // For SCHEME_SPEECH_BOTTOM_NO_STATUS this is 0, so no status balloon is built.
      statusWidthRate = speechWidth;
      statusAnchorRates = new Vector3(
        screenToBalloonRate,
        1.0f - screenToBalloonRate,
        balloonDepth);

      // speech should be available in this scheme

      speechHeightRate = lowerHeightRate;
      // For SCHEME_STATUS_TOP_NO_SPEECH this is 0, so no speech balloon is built and the exit
      // balloon takes the full row.
      speechWidthRate = statusWidth;
      speechAnchorRates = new Vector3(
        screenToBalloonRate,
        screenToBalloonRate + lowerHeightRate,
        balloonDepth);

      // exit should be available in this scheme

      exitHeightRate = lowerHeightRate;
      if( statusWidth > 0.0f)
      {
        // if there is room for the speech balloon without overlapping the exit one, do it

        exitWidthRate = 1.0f - ( 3.0f * screenToBalloonRate) - statusWidth;
        if( exitWidthRate < 0.0f)
        {
          exitWidthRate = 0.0f;
        }
        exitAnchorRates = new Vector3(
          2.0f * screenToBalloonRate + statusWidth,
          screenToBalloonRate + lowerHeightRate,
          balloonDepth);
      }
      // otherwise make the exit balloon to occupy the margin to increase it visibility
      else
      {
        exitWidthRate = 1.0f - ( 2.0f * screenToBalloonRate);
        exitAnchorRates = new Vector3(
          screenToBalloonRate,
          screenToBalloonRate + lowerHeightRate,
          balloonDepth);
      }

      break;
    }

    // now allow for the non-existence of any of the former balloons if so designed in the scheme

    speechRequired = ( speechWidthRate != 0.0f);
    statusRequired = ( statusWidthRate != 0.0f);
    exitRequired = ( exitWidthRate != 0.0f);

    // instantiate model game objects for balloons from existing model, or just create null components if not required by the scheme

    if( speechRequired)
    {
      if( speechObject == null)
      {
        // If balloonTextModel is unassigned or lacks BalloonText, the text component stays null,
        // and every later access is guarded by null checks.
        speechObject = Instantiate( balloonTextModel, new Vector3( 0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
      }
      if( (speechObject != null) && ( speech == null))
      {
        speech = speechObject.GetComponent<BalloonText>();
      }
      if( speech != null)
      {
        speech.SetBalloonProperties(
          speechAnchorRates,
          speechWidthRate,
          speechHeightRate,
          balloonsColor,
          0);
      }
    }

    if( statusRequired)
    {
      if( statusObject == null)
      {
        statusObject = Instantiate( balloonTextModel, new Vector3( 0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
      }
      if( (statusObject != null) && ( status == null))
      {
        status = statusObject.GetComponent<BalloonText>();
      }
      if( status != null)
      {
        status.SetBalloonProperties(
          statusAnchorRates,
          statusWidthRate,
          statusHeightRate,
          balloonsColor,
          0);
      }
    }

    if( exitRequired)
    {
      if( exitObject == null)
      {
        exitObject = Instantiate( balloonTextModel, new Vector3( 0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
      }
      if( (exitObject != null) && ( exit == null))
      {
        exit = exitObject.GetComponent<BalloonText>();
      }
      if( exit != null)
      {
        exit.SetBalloonProperties(
          exitAnchorRates,
          exitWidthRate,
          exitHeightRate,
          balloonsColor,
          0);
      }
    }

    // keep actual selected rates across several deltaTime updates
    currentScheme = newScheme;

  } // end of setting method


    // abort the balloons of the current scheme and destroy their game objects

  private void ClearSchemeBalloons()
  {
    // drop balloon game objects and components for current scheme

    if( speech != null)
    {
      // Each balloon is aborted before its object is destroyed, and both references are nulled so
      // that a later SetScheme rebuilds them.
      speech.AbortBalloon();
      speech = null;
    }

    if( speechObject != null)
    {
      Destroy( speechObject);
      speechObject = null;
    }

    if( status != null)
    {
      status.AbortBalloon();
      status = null;
    }

    if( statusObject != null)
    {
      Destroy( statusObject);
      statusObject = null;
    }

    if( exit != null)
    {
      exit.AbortBalloon();
      exit = null;
    }

    if( exitObject != null)
    {
      Destroy( exitObject);
      exitObject = null;
    }
  }


    // overall interface termination
    // cease from being available across different mini games of existing in the current one

  public virtual void Clear()
  {
    // clear down all the balloon windows, no need to close them before though, because the interface is abrupptly abandoned

    ClearSchemeBalloons();
  }


    // flow between core state and global or local access methods

  // manually execute actual openning of all balloon(s) seen in the current scheme

  private void OpenSchemeBalloons()
  {
    if( speech != null)
    {
      speech.StartBalloonOpening();
    }
    
    if( status != null)
    {
      status.StartBalloonOpening();
    }
    
    if( exit != null)
    {
      exit.StartBalloonOpening();
    }
  }


    // interface making

    // actual openning of the interface

  public virtual void Open()
  {
    // Only balloons that exist in the current scheme are opened.
    OpenSchemeBalloons();
  }


    // manually execute actual closing of all balloon(s) seen in the current scheme

  private void CloseSchemeBalloons()
  {
    if( speech != null)
    {
      speech.StartBalloonClosure();
    }
    
    if( status != null)
    {
      status.StartBalloonClosure();
    }
    
    if( exit != null)
    {
      exit.StartBalloonClosure();
    }
  }


    // actual closing of the interface

  public virtual void Close()
  {
    CloseSchemeBalloons();
  }


    // overall information for controller and mouse access


    // set controller information

  public void SetController( MiniGameController newController)
  {
    controller = newController;
    if( controller != null)
    {
      // The proportion mode is copied once here, so a later mode change on the controller is not
      // seen until SetController is called again.
      screenProportionMode = controller.GetScreenProportionMode();
    }
  }


    // perform reaction according to actual hit component

  public virtual bool ReactToSingleClick()
  {
    // The balloons are tested in the order speech, status, exit, and the first balloon under the
    // mouse consumes the click.
    if( ( speech != null) && speech.ContainsMouse())
    {
      speech.PlayAudioClips( 0.0f);

      Debug.Log( "Debug : MiniGameInterface : speech balloon clicked.");
      speech.ReactToChoice();
      return true;
    }
    if( ( status != null) && status.ContainsMouse())
    {
      status.PlayAudioClips( 0.0f);

      Debug.Log( "Debug : MiniGameInterface : status balloon clicked.");
      status.ReactToChoice();
      return true;
    }
    if( ( exit != null) && exit.ContainsMouse())
    {
      if( controller != null)
      {
        // audio options for exiting (even renounced ones):
        // inside a clue, closing the mini game
        controller.UseAssistanceAudio( exit.GetAudioClips());
      }

      Debug.Log( "Debug : MiniGameInterface : exit balloon clicked.");
      // The interface closes only when the exit balloon accepts the choice.
      if( exit.ReactToChoice())
      {
        if( controller != null)
        {
          // interactions from Action List may be executed here:
          // inside a clue, closing the mini game
          controller.CeaseInteractions();
        }
        Close();
      }
      return true;
    }

    return false;
  }

  public virtual bool ReactToDoubleClick()
  {
    // ReactToChoice is part of each condition, so a hit whose choice is refused falls through to
    // the next balloon.
    if( ( speech != null) && speech.ContainsMouse() && speech.ReactToChoice())
    {
      Debug.Log( "Debug : MiniGameInterface : speech balloon double-clicked.");
      return true;
    }
    if( ( status != null) && status.ContainsMouse() && status.ReactToChoice())
    {
      Debug.Log( "Debug : MiniGameInterface : status balloon double-clicked.");
      return true;
    }
    if( ( exit != null) && exit.ContainsMouse() && exit.ReactToChoice())
    {
      Debug.Log( "Debug : MiniGameInterface : exit balloon double-clicked.");
      if( controller != null)
      {
        // interactions from Action List may be executed here:
        // disabling interactions, somehow making the game quit or ending
        controller.CeaseInteractions();
      }
      Close();
      return true;
    }

    return false;
  }


    // resolve direction commands

  // returns wether directions had an effect or not

  public virtual bool ReactToDirections( bool pressedUp, bool pressedDown, bool pressedRight)
  {
    // base interface perform no action
    return false;
  }


    // access to speech balloon

  // returns nothing to player (but to the mini game) when passing on the audio clip data

  public void SetSpeechMessage( string[] newLines, AudioClip newAudioClip)
  {
    // A null clip is passed on as a null array rather than as an array holding null.
    AudioClip[] newAudio = null;

    if( speech != null)
    {
      if( newAudioClip != null)
      {
        newAudio = new AudioClip[1];
        newAudio[ 0] = newAudioClip;
      }

      speech.SetLines( newLines, newAudio, false);
    }
  }


    // access to status balloon

  // returns nothing to player (but to the mini game) when passing on the audio clip data

  public void SetStatusMessage( string[] newLines, AudioClip newAudioClip)
  {
    AudioClip[] newAudio = null;

    if( status != null)
    {
      if( newAudioClip != null)
      {
        newAudio = new AudioClip[1];
        newAudio[ 0] = newAudioClip;
      }

      status.SetLines( newLines, newAudio, false);
    }
  }


    // access to exit balloon

  // returns nothing to player (but to the mini game) when passing on the audio clip data

  public void SetExitMessage( string[] newLines, AudioClip newAudioClip)
  {
    AudioClip[] newAudio = null;

    if( exit != null)
    {
      if( newAudioClip != null)
      {
        newAudio = new AudioClip[1];
        newAudio[ 0] = newAudioClip;
      }

      exit.SetLines( newLines, newAudio, false);
    }
  }


    // trigger playing audio in speech balloon

  public void PlaySpeechAudio( float delayDuration)
  {
    if( speech != null)
    {
      speech.PlayAudioClips( delayDuration);
    }
  }


    // trigger playing audio in status balloon

  public void PlayStatusAudio( float delayDuration)
  {
    if( status != null)
    {
      status.PlayAudioClips( delayDuration);
    }
  }


    // trigger playing audio in exit balloon

  public void PlayExitAudio( float delayDuration)
  {
    if( exit != null)
    {
      exit.PlayAudioClips( delayDuration);
    }
  }


    // status access

  // determine wether all balloons have finished

  private bool GetSchemeBalloonsClosed()
  {
    // Balloons missing from the scheme count as finished, so a scheme with no balloons reports
    // closed.
    if( speech != null)
    {
      if( !speech.CurrentlyFinished())
      {
        return false;
      }
    }

    if( status != null)
    {
      if( !status.CurrentlyFinished())
      {
        return false;
      }
    }

    if( exit != null)
    {
      if( !exit.CurrentlyFinished())
      {
        return false;
      }
    }

    return true;
  }

  // determine overall variable state for interface

  // overriden in child classes with further processing regarding the inner mini game current state
  public virtual bool GetClosed()
  {
    // call may delay MiniGameInterface to wait Interface closure completion
    return GetSchemeBalloonsClosed();
  }


    // non-available menu overrides ( to overload in children)
    // for non-menu interfaces,
    // this is the overloaded methods family that is visible to the controller for menu mode;

  public virtual void AddMenuItem( string[] caption, AudioClip audio, Texture2D innerTexture, Color innerTexColor, bool showInnerTexture = true)
  {
    // do nothing
  }

  /// <summary>
  /// The base interface has no menu; these stubs let the controller call menu methods on any
  /// interface.
  /// </summary>
  public virtual void AddSelectionMarker( int itemIndex)
  {
    // do nothing
  }

  public virtual void RemoveSelectionMarker( int itemIndex)
  {
    // do nothing
  }

  public virtual void SetClosureWithChoice( bool newClosure)
  {
    // do nothing
  }

  public virtual void HideMenuItems()
  {
    // do nothing
  }
  
  public virtual void ShowMenuItems()
  {
    // do nothing
  }
}
