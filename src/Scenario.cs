/// <summary>
/// The game's scenarios. Each name is also the name of its scene.
/// </summary>
public enum Scenario
{
    None,
    Tuareg,
    Nilo,
    Feudal,
    Maya,
    Vikingo,
    Hielo
}
