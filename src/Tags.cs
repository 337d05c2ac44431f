/*
 * Gives each tag name a compile-time constant, so code refers to tags through members rather than
 * repeated literals.
 */
using UnityEngine;

public class Tags : MonoBehaviour
{
	public const string player = "Player";
	public const string gameController = "GameController";
	public const string mainCamera = "MainCamera";
	public const string wayPoint = "WayPoint";
	public const string scenePropertiesProvider = "ScenePropertiesProvider";
	public const string transportTrigger = "TransportTrigger";
	/// <summary>
	/// From here on, some member names differ from their tag strings. For example, interactible
	/// holds "InteractionController". Each string must exactly match a tag defined in the project.
	/// </summary>
	public const string miniGame = "MiniGameController";
	public const string miniGameRewarder = "MiniGameRewarder";
	public const string interactible = "InteractionController";
	public const string transformable = "TransformationController";
	public const string eventController = "EventController";
	public const string distanceCullable = "DistanceCullingController";
	public const string terrainSoundProvider = "TerrainSoundProvider";
	public const string mechanismController = "MechanismController";
}
