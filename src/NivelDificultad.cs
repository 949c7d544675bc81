/// <summary>
/// Difficulty levels, from the IA level and start position pairs of SettingsManager. The values are list indexes.
/// </summary>
public enum NivelDificultad
{
    MuyFacil = 0,
    Facil = 1,
    Normal = 2,
    Avanzado = 3,
    Dificil = 4,
    MuyDificil = 5
}
