using UnityEngine;

/// <summary>
/// Gives the player an item once every required mini game is completed, and can show a dialogue
/// message from the text database.
/// </summary>
public class MiniGameRewarder : MonoBehaviour
{
  // request mini games with these unique ids to have been completed successfully
  public int[] requiredIds;

  // identify reward item if all those games have been completed
  public int rewardItemCode;
  
  // to display interesting reward message if so required

  public bool rewardsIfNotOwned;
  /// <summary>
  /// The message is shown only when providesMessage is set and id is non-negative; the same id
  /// selects both the text set and the dialogue.
  /// </summary>
  public bool providesMessage;
  public int id;

  public bool silentItemTransaction;
  public bool blocksMovement;
  public bool blocksInteractions;
  public int dialogueHeightSlot;

  private PlayerController playerController;
  private GameController gameController;

  private int dialogueSlot;
  
  private void Awake()
  {
    // set references
    playerController = null;
    gameController = null;

    // render updates
    dialogueSlot = dialogueHeightSlot;
    // The slot is clamped to 1..3, so for example 0 becomes 1 and 5 becomes 3.
    if( dialogueSlot < 1)
    {
      dialogueSlot = 1;
    }
    else if( dialogueSlot > 3)
    {
      dialogueSlot = 3;
    }
  }
  
  // set which player and game state is manipulated by thie class
  public void SetPlayerController( PlayerController player)
  {
    playerController = player;
  }
  public void SetGameController( GameController newGameController)
  {
    gameController = newGameController;
  }
  
  // manipulate parent player on reward (if allowed to do by itelf) for mini game universe; returns wether a reward has been given
  public bool Reward( MiniGameController[] miniGames)
  {
    // field not set defaults to no rerward
    if( playerController == null)
    {
      // Without a player, Reward always returns false.
      return false;
    }
  
    if( EvaluateRewardCondition( miniGames))
    {
      if( rewardsIfNotOwned)
      {
        // If the player already owns the item under rewardsIfNotOwned, nothing is given and Reward
        // returns false.
        if( !playerController.HasItem( rewardItemCode))
        {
          // The return value comes from ObtainItem, so a refused transaction also reports no
          // reward.
          return playerController.ObtainItem( rewardItemCode, silentItemTransaction);
        }
      }
      else
      {
        return playerController.ObtainItem( rewardItemCode, silentItemTransaction);
      }
    }
    
    return false; // no reward has been given
  }
  
  // get wether entered game freedom degree reaches our required
  private bool EvaluateRewardCondition( MiniGameController[] miniGames)
  {
    MiniGameController aGame = null;
    bool aGameFound = false;
    
    // if underlying condition is disabled with null request, return true
    if( requiredIds != null)
    {
      // request at least one game id and so logically make also use of a non-null universe of games
      if( requiredIds.Length > 0)
      {
        // for each requested unique id, all games in universe must have been completed
        for( int i = 0; i < requiredIds.Length; i++)
        {
          // Any non-empty request with no game list fails.
          if( miniGames == null)
          {
            return false; // universe null with request of games
          }
        
          aGameFound = false;
          for( int j = 0; j < miniGames.Length; j++)
          {
            // discard null references in universe list
            aGame = miniGames[ j];
            if( aGame != null)
            {
              // we if accidentaly there are multiple games with the same id, we require completion for all of them
              if( requiredIds[ i] == aGame.id)
              {
                aGameFound = true; // id is in the universe, but game not completed yet
                if( !aGame.GetCompleted())
                {
                  return false;
                }
              }
            }
          }
          // An id with no matching game fails the condition; it does not count as met.
          if( !aGameFound)
          {
            return false; // requested id was not found in the universe
          }
        }
      }
      else
      { // if request is empty
        return true;
      }
    }
    else
    { // underlying condition is disabled with null request
      return true;
    }
    
    // if we end up here, all games in the universe have been completed
    return true;
  }
  
  
  // display reward message when it is available
  public void ProvideRewardMessage()
  {
    TextDatabase db = null;
    string[][] lines = null;
    Texture2D[] textures = null;
    AudioClip[] clips = null;
    
    if( providesMessage && ( id >= 0) && ( gameController != null))
    {
      db = TextDatabase.GetInstance();
      if( db != null)
      {
        // The message is read by this rewarder's id, and its dialogue element gives both the
        // lines and the sounds.
        db.ReadLineSets( TextDatabase.MESSAGE_TYPE_DEFAULT, id);
        lines = db.GetMessageCopy( TextDatabase.ELEMENT_DIALOGUE);
        clips = db.GetSounds( TextDatabase.ELEMENT_DIALOGUE);
        textures = db.GetIllustrations();
      }
    
      // The dialogue starts even when the database instance is null; lines, clips and textures are
      // then passed as null.
      gameController.InitializeDialogue(
        id,
        lines,
        clips,
        null,
        textures,
        null,
        blocksMovement,
        blocksInteractions,
        dialogueSlot);
    }
  }
}
