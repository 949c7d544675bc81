using UnityEngine;

public static partial class Scenes
{
    /// <summary>The one MapCreationInfo asset: the New Game controller writes it and every Gestor reads it.</summary>
    public static readonly MapCreationInfo MapCreationInfo = ScriptableObject.CreateInstance<MapCreationInfo>();
}
