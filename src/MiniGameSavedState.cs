using UnityEngine;


/// <summary>
/// Serializable so that Unity can store it with the saved game.
/// </summary>
[System.Serializable]
public class MiniGameSavedState
{
  // identifies a mini game
  public int id;
  
  // volatile state values for a net selected mini game since last savegame
  public int[] stateValues;

  /// <summary>
  /// Ids are -1 until assigned, and the state values stay null until set.
  /// </summary>
  public MiniGameSavedState()
  {
    // all mini games are identified with non-negative ids;
    // by default, identificate field is invalid
    id = -1;
    
    stateValues = null;
  }
  
  // print the saved state to the debug log
  public void PrintDebug()
  {
    // Log lines are labelled with GameController rather than this class.
    Debug.Log( "Debug : GameController : mini game state id = " + id + ".");
    Debug.Log( "Debug : GameController : mini game state = " + UsefulFunctions.ArrayToStringInt( ", ", stateValues) + ".");
  }
}
