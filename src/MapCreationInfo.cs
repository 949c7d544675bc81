/*
 * Asset holding the scenario and the player count chosen for a new map.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "MapCreationInfo",
    menuName = "Objects/MapCreationInfoScriptable"
)]
public class MapCreationInfo : ScriptableObject
{
    public Scenario Scenario;
    public int Players;
}
