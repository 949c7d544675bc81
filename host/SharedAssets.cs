using UnityEngine;

/// <summary>
/// The assets several scenes share, made once as the project's asset files are.
/// </summary>
public static partial class Scenes
{
    /// <summary>The scenario and player count the New Game screen sets and every scenario's Gestor reads.</summary>
    public static readonly MapCreationInfo MapCreationInfo = ScriptableObject.CreateInstance<MapCreationInfo>();
}
