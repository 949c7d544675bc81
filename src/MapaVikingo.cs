using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;

/// <summary>
/// A northern land (MapHexagonal) cut by fjords. Pine forests and hills cost 2, fjords and snowy
/// mountains cannot be entered, villages are worth 2 and those on the coast, the harbours, 3.
/// </summary>
public class MapaVikingo : MapaEscenario
{
    [SerializeField] Tile hexPlainsCold00;
    [SerializeField] Tile hexPlainsCold01;
    [SerializeField] Tile hexSand00;
    [SerializeField] Tile hexHillsCold00;
    [SerializeField] Tile hexHillsCold01;
    [SerializeField] Tile hexForestPine00;
    [SerializeField] Tile hexForestPine01;
    [SerializeField] Tile hexMountainSnow00;
    [SerializeField] Tile hexMountainSnow01;
    [SerializeField] Tile hexFjord00;
    [SerializeField] Tile hexPlainsColdVillage00;
    [SerializeField] Tile hexHarbour00;

    protected override string unidades => "Unidades/Vikingo";

    /// <summary>
    /// One northern biome whose size grows with the player count: mountains, fjords, pine forest,
    /// villages and plains.
    /// </summary>
    public override void Genera(int numJugadores, int seed = 0)
    {
        int size = 50 + numJugadores * 50;
        List<SettingsLandform> forms = new List<SettingsLandform>();
        forms.Add(new SettingsLandform(typeof(LandformMountains), 8, 0, 5));
        forms.Add(new SettingsLandform(typeof(LandformLake), 5, 0, 6));
        forms.Add(new SettingsLandform(typeof(LandformForest), 25, 0, 7));
        forms.Add(new SettingsLandform(typeof(LandformFarm), 0, size / 25, 10));
        forms.Add(new SettingsLandform(typeof(LandformPlain)));
        List<SettingsBiome> biomes = new List<SettingsBiome> { new SettingsBiome(Guid.NewGuid().ToString(), "NORTE", size, forms) };

        generaMapa(new SettingsMap(seed, typeof(MapHexagonal), 2, biomes));
    }

    /// <summary>
    /// Snowy mountains and fjords (0, 0, 0), pine forest (2, 1, 0), villages (1, 2, 0) or harbours
    /// (1, 3, 0) when they touch the sea, hills beside the mountains (2, 1, 0), beaches and plains
    /// (1, 1, 0). Then the land is kept in one piece and the camera set from the highest cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        foreach (Hexamap.Tile t in tierras())
        {
            Vector3Int c = celda(t);
            string terreno = t.Landform.GetType().ToString();
            // The sea is whatever lies beyond the land.
            bool costa = t.Neighbours.Count < 6;
            foreach (Hexamap.Tile v in t.Neighbours.Values) costa |= v.Biome.Name.Equals("__WORLDLIMITS__");

            if (terreno.Equals("Hexamap.LandformMountains")) pon(c, Vector3Int.zero, hexMountainSnow00, hexMountainSnow01);
            else if (terreno.Equals("Hexamap.LandformLake")) pon(c, Vector3Int.zero, hexFjord00);
            else if (terreno.Equals("Hexamap.LandformForest")) pon(c, new Vector3Int(2, 1, 0), hexForestPine00, hexForestPine01);
            else if (terreno.Equals("Hexamap.LandformFarm") && costa) pon(c, new Vector3Int(1, 3, 0), hexHarbour00);
            else if (terreno.Equals("Hexamap.LandformFarm")) pon(c, new Vector3Int(1, 2, 0), hexPlainsColdVillage00);
            else if (esTransicionLandform(t, "Hexamap.LandformMountains")) pon(c, new Vector3Int(2, 1, 0), hexHillsCold00, hexHillsCold01);
            else if (costa) pon(c, new Vector3Int(1, 1, 0), hexSand00);
            else pon(c, new Vector3Int(1, 1, 0), hexPlainsCold00, hexPlainsCold01);
        }

        unaSolaTierra(numJugadores, hexMountainSnow00, hexMountainSnow01);
    }
}
