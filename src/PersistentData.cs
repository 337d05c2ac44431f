/*
 * Two serializable containers hold saved data: one holds mini-game states, the other the player's
 * items, scene and entrance, with null arrays and -1 indices by default.
 */
using UnityEngine;

[System.Serializable]
internal class PersistentDataMiniGames
{
    public MiniGameSavedState[] miniGameStates;

    public PersistentDataMiniGames()
    {
        miniGameStates = null;
    }
    	
}

[System.Serializable]
internal class PersistentDataCharacter
{ 
    public int[] playerItemCodes;
    public int[] playerItemQuantities;
    public int playerSceneIndex, playerEntranceCode;

    public PersistentDataCharacter()
    {
        playerItemCodes = null;
        playerItemQuantities = null;
        // A -1 lies below any Unity scene build index, which starts at 0.
        playerSceneIndex = -1;
        playerEntranceCode = -1;
    }

}
