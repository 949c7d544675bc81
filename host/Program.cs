using UnityEngine;

/// <summary>
/// The start: does the engine's part only. Registers the scenes and runs the frame loop from build index 0.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.Run(0);
    }
}
