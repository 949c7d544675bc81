using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;

/// <summary>
/// A feudal realm (MapRectangular) of fields and woods. Forests and hills cost 2, lakes and
/// mountains cannot be entered, villages are worth 2 and the castles on the hills 3.
/// </summary>
public class MapaFeudal : MapaEscenario
{
    [SerializeField] Tile hexPlains00;
    [SerializeField] Tile hexPlains01;
    [SerializeField] Tile hexScrublands00;
    [SerializeField] Tile hexWoodlands00;
    [SerializeField] Tile hexForestBroadleaf00;
    [SerializeField] Tile hexForestBroadleaf01;
    [SerializeField] Tile hexHills00;
    [SerializeField] Tile hexHills01;
    [SerializeField] Tile hexCastle00;
    [SerializeField] Tile hexPlainsFarm00;
    [SerializeField] Tile hexPlainsFarm01;
    [SerializeField] Tile hexLake00;
    [SerializeField] Tile hexMountain00;
    [SerializeField] Tile hexMountain01;

    protected override string unidades => "Unidades/Feudal";

    /// <summary>
    /// Fields (two thirds) and woods (one third), their size growing with the player count.
    /// </summary>
    public override void Genera(int numJugadores, int seed = 0)
    {
        int size = 50 + numJugadores * 50;
        List<SettingsLandform> campos = new List<SettingsLandform>();
        campos.Add(new SettingsLandform(typeof(LandformMountains), 5, 0, 5));
        campos.Add(new SettingsLandform(typeof(LandformLake), 4, 0, 6));
        campos.Add(new SettingsLandform(typeof(LandformFarm), 0, size / 25, 10));
        campos.Add(new SettingsLandform(typeof(LandformPlain)));
        List<SettingsLandform> bosques = new List<SettingsLandform>();
        bosques.Add(new SettingsLandform(typeof(LandformForest), 40, 0, 5));
        bosques.Add(new SettingsLandform(typeof(LandformMountains), 5, 0, 6));
        bosques.Add(new SettingsLandform(typeof(LandformPlain)));
        List<SettingsBiome> biomes = new List<SettingsBiome>();
        biomes.Add(new SettingsBiome(Guid.NewGuid().ToString(), "CAMPOS", size * 2 / 3, campos));
        biomes.Add(new SettingsBiome(Guid.NewGuid().ToString(), "BOSQUES", size - size * 2 / 3, bosques));

        generaMapa(new SettingsMap(seed, typeof(MapRectangular), 2, biomes));
    }

    /// <summary>
    /// Mountains and lakes (0, 0, 0), forests (2, 1, 0), villages (1, 2, 0), hills beside the
    /// mountains (2, 1, 0) and a castle (2, 3, 0) for each player on one of them in the largest
    /// piece of land, fields and heath (1, 1, 0). Then the land is kept in one piece and the camera
    /// set from the highest cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        List<Vector3Int> colinas = new List<Vector3Int>();
        foreach (Hexamap.Tile t in tierras())
        {
            Vector3Int c = celda(t);
            string terreno = t.Landform.GetType().ToString();

            if (terreno.Equals("Hexamap.LandformMountains")) pon(c, Vector3Int.zero, hexMountain00, hexMountain01);
            else if (terreno.Equals("Hexamap.LandformLake")) pon(c, Vector3Int.zero, hexLake00);
            else if (terreno.Equals("Hexamap.LandformForest")) pon(c, new Vector3Int(2, 1, 0), hexForestBroadleaf00, hexForestBroadleaf01);
            else if (terreno.Equals("Hexamap.LandformFarm")) pon(c, new Vector3Int(1, 2, 0), hexPlainsFarm00, hexPlainsFarm01);
            else if (esTransicionLandform(t, "Hexamap.LandformMountains"))
            {
                pon(c, new Vector3Int(2, 1, 0), hexHills00, hexHills01);
                colinas.Add(c);
            }
            else if (t.Biome.Name.Equals("BOSQUES")) pon(c, new Vector3Int(1, 1, 0), hexWoodlands00, hexScrublands00);
            else pon(c, new Vector3Int(1, 1, 0), hexPlains00, hexPlains01);
        }
        List<List<Vector3Int>> islas = buscaIslas();
        islas.Sort((a, b) => b.Count - a.Count);
        colinas.RemoveAll(c => !islas[0].Contains(c));
        for (int i = 0; i < numJugadores && colinas.Count > 0; i++)
        {
            int r = mapa.RandomObject.Next(0, colinas.Count);
            pon(colinas[r], new Vector3Int(2, 3, 0), hexCastle00);
            colinas.RemoveAt(r);
        }

        unaSolaTierra(numJugadores, hexMountain00, hexMountain01);
    }
}
