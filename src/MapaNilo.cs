using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;

/// <summary>
/// The Nile: a long valley (MapNilo) with the river running from one end to the other. Crossing the
/// river costs 2, its banks are worth 2 and the farms on them 3; the desert mesas cannot be entered.
/// </summary>
public class MapaNilo : MapaEscenario
{
    [SerializeField] Tile hexOceanCalm00;
    [SerializeField] Tile hexOceanCalm01;
    [SerializeField] Tile hexGrassySand00;
    [SerializeField] Tile hexGrassySandPalms00;
    [SerializeField] Tile hexPlainsFarm00;
    [SerializeField] Tile hexPlainsFarm01;
    [SerializeField] Tile hexSandPalms00;
    [SerializeField] Tile hexDesertYellowBase00;
    [SerializeField] Tile hexDesertYellowDirt00;
    [SerializeField] Tile hexDesertYellowDirtDunes00;
    [SerializeField] Tile hexDesertYellowMesas00;
    [SerializeField] Tile hexDesertYellowMesas01;
    [SerializeField] Tile hexDesertYellowMesaLarge00;

    // Colour names by player colour 0 to 5: the Tuareg and Nilo palette of GameUtilities.
    protected override string[] colores { get; } = { "Rojo", "Verde", "Turquesa", "Azul", "Violeta", "Morado" };
    protected override string unidades => "Unidades/Nilo";

    /// <summary>
    /// One valley biome whose size grows with the player count: mesas, farms and desert.
    /// </summary>
    public override void Genera(int numJugadores, int seed = 0)
    {
        int size = 50 + numJugadores * 50;
        List<SettingsLandform> forms = new List<SettingsLandform>();
        forms.Add(new SettingsLandform(typeof(LandformMountains), 6, 0, 5));
        forms.Add(new SettingsLandform(typeof(LandformFarm), 0, size / 25, 10));
        forms.Add(new SettingsLandform(typeof(LandformPlain)));
        List<SettingsBiome> biomes = new List<SettingsBiome> { new SettingsBiome(Guid.NewGuid().ToString(), "NILO", size, forms) };

        generaMapa(new SettingsMap(seed, typeof(MapNilo), 2, biomes));
    }

    /// <summary>
    /// River (2, 1, 0), banks beside it (1, 2, 0), farms (1, 3, 0) on a bank and (1, 2, 0) as a palm
    /// grove elsewhere, mesas (0, 0, 0), desert (1, 1, 0). Then the land is kept in one piece and the
    /// camera set from the highest cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        HashSet<Coords> rio = trazaNilo();
        foreach (Hexamap.Tile t in tierras())
        {
            Vector3Int c = celda(t);
            string terreno = t.Landform.GetType().ToString();
            bool ribera = false;
            foreach (Coords v in t.Coords.getNeighbours()) ribera |= rio.Contains(v);

            if (rio.Contains(t.Coords)) pon(c, new Vector3Int(2, 1, 0), hexOceanCalm00, hexOceanCalm01);
            else if (terreno.Equals("Hexamap.LandformMountains")) pon(c, Vector3Int.zero, hexDesertYellowMesas00, hexDesertYellowMesas01, hexDesertYellowMesaLarge00);
            else if (terreno.Equals("Hexamap.LandformFarm") && ribera) pon(c, new Vector3Int(1, 3, 0), hexPlainsFarm00, hexPlainsFarm01);
            else if (terreno.Equals("Hexamap.LandformFarm")) pon(c, new Vector3Int(1, 2, 0), hexSandPalms00);
            else if (ribera) pon(c, new Vector3Int(1, 2, 0), hexGrassySand00, hexGrassySandPalms00);
            else pon(c, new Vector3Int(1, 1, 0), hexDesertYellowBase00, hexDesertYellowDirt00, hexDesertYellowDirtDunes00);
        }

        unaSolaTierra(numJugadores, hexDesertYellowMesas00, hexDesertYellowMesas01);
    }

    /// <summary>
    /// The river: a shortest way over the valley's land from its south end (lowest Y) to its north
    /// end, each step drawn among those that keep it shortest, so it winds a little.
    /// </summary>
    HashSet<Coords> trazaNilo()
    {
        HashSet<Coords> tierra = new HashSet<Coords>();
        Coords fuente = default, boca = default;
        foreach (Hexamap.Tile t in tierras())
        {
            Coords c = t.Coords;
            if (tierra.Count == 0 || c.Y < fuente.Y || (c.Y == fuente.Y && Math.Abs(c.X) < Math.Abs(fuente.X))) fuente = c;
            if (tierra.Count == 0 || c.Y > boca.Y || (c.Y == boca.Y && Math.Abs(c.X) < Math.Abs(boca.X))) boca = c;
            tierra.Add(c);
        }
        Dictionary<Coords, int> pasos = new Dictionary<Coords, int> { { boca, 0 } };
        Queue<Coords> cola = new Queue<Coords>();
        cola.Enqueue(boca);
        while (cola.Count > 0)
        {
            Coords c = cola.Dequeue();
            foreach (Coords v in c.getNeighbours())
                if (tierra.Contains(v) && !pasos.ContainsKey(v)) { pasos[v] = pasos[c] + 1; cola.Enqueue(v); }
        }
        HashSet<Coords> rio = new HashSet<Coords> { fuente };
        for (Coords c = fuente; pasos[c] > 0; rio.Add(c))
        {
            List<Coords> siguientes = new List<Coords>();
            foreach (Coords v in c.getNeighbours())
                if (pasos.TryGetValue(v, out int p) && p == pasos[c] - 1) siguientes.Add(v);
            c = siguientes[mapa.RandomObject.Next(0, siguientes.Count)];
        }
        return rio;
    }
}
