using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;

/// <summary>
/// The Maya jungle (MapRandom) with a volcanic upland. Jungle costs 2, mountains and lava cannot be
/// entered, cenotes are worth 2 and the pyramids raised by a third of them 3.
/// </summary>
public class MapaMaya : MapaEscenario
{
    [SerializeField] Tile hexJungle00;
    [SerializeField] Tile hexJungle01;
    [SerializeField] Tile hexTropicalPlains00;
    [SerializeField] Tile hexTropicalPlains01;
    [SerializeField] Tile hexCenote00;
    [SerializeField] Tile hexPyramid00;
    [SerializeField] Tile hexMountain00;
    [SerializeField] Tile hexVolcanoDormant00;
    [SerializeField] Tile hexVolcanoActive00;
    [SerializeField] Tile hexLavaField00;
    [SerializeField] Tile hexAshPlains00;
    [SerializeField] Tile hexFumarolePlains00;

    protected override string unidades => "Unidades/Maya";

    /// <summary>
    /// Jungle (four fifths) and a volcanic upland (one fifth), their size growing with the player
    /// count.
    /// </summary>
    public override void Genera(int numJugadores, int seed = 0)
    {
        int size = 50 + numJugadores * 50;
        List<SettingsLandform> selva = new List<SettingsLandform>();
        selva.Add(new SettingsLandform(typeof(LandformForest), 45, 0, 5));
        selva.Add(new SettingsLandform(typeof(LandformMountains), 4, 0, 6));
        selva.Add(new SettingsLandform(typeof(LandformOasis), 0, size / 20, 10));
        selva.Add(new SettingsLandform(typeof(LandformPlain)));
        List<SettingsLandform> volcan = new List<SettingsLandform>();
        volcan.Add(new SettingsLandform(typeof(LandformMountains), 15, 0, 5));
        volcan.Add(new SettingsLandform(typeof(LandformLava), 0, 1 + size / 150, 10));
        volcan.Add(new SettingsLandform(typeof(LandformPlain)));
        List<SettingsBiome> biomes = new List<SettingsBiome>();
        biomes.Add(new SettingsBiome(Guid.NewGuid().ToString(), "SELVA", size * 4 / 5, selva));
        biomes.Add(new SettingsBiome(Guid.NewGuid().ToString(), "VOLCAN", size - size * 4 / 5, volcan));

        generaMapa(new SettingsMap(seed, typeof(MapRandom), 2, biomes));
    }

    /// <summary>
    /// Mountains, volcanoes and lava (0, 0, 0), jungle (2, 1, 0), cenotes (1, 2, 0) and a pyramid
    /// (1, 3, 0) on a third of them, fumaroles beside the lava (2, 1, 0), clearings and ash plains
    /// (1, 1, 0). Then the land is kept in one piece and the camera set from the highest cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        List<Vector3Int> cenotes = new List<Vector3Int>();
        foreach (Hexamap.Tile t in tierras())
        {
            Vector3Int c = celda(t);
            string terreno = t.Landform.GetType().ToString();
            bool volcan = t.Biome.Name.Equals("VOLCAN");

            if (terreno.Equals("Hexamap.LandformMountains")) pon(c, Vector3Int.zero, volcan ? hexVolcanoDormant00 : hexMountain00);
            else if (terreno.Equals("Hexamap.LandformLava")) pon(c, Vector3Int.zero, hexVolcanoActive00, hexLavaField00);
            else if (terreno.Equals("Hexamap.LandformForest")) pon(c, new Vector3Int(2, 1, 0), hexJungle00, hexJungle01);
            else if (terreno.Equals("Hexamap.LandformOasis"))
            {
                pon(c, new Vector3Int(1, 2, 0), hexCenote00);
                cenotes.Add(c);
            }
            else if (esTransicionLandform(t, "Hexamap.LandformLava")) pon(c, new Vector3Int(2, 1, 0), hexFumarolePlains00);
            else if (volcan) pon(c, new Vector3Int(1, 1, 0), hexAshPlains00);
            else pon(c, new Vector3Int(1, 1, 0), hexTropicalPlains00, hexTropicalPlains01);
        }
        for (int n = cenotes.Count / 3; n > 0; n--)
        {
            int r = mapa.RandomObject.Next(0, cenotes.Count);
            pon(cenotes[r], new Vector3Int(1, 3, 0), hexPyramid00);
            cenotes.RemoveAt(r);
        }

        unaSolaTierra(numJugadores, hexMountain00);
    }
}
