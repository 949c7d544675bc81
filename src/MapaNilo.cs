using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;
using Random = UnityEngine.Random;

/// <summary>
/// The Nile: a long valley (MapNilo) with the river running from one end to the other. Crossing the
/// river costs 2, its banks are worth 2 and the farms on them 3; the desert mesas cannot be entered.
/// </summary>
public class MapaNilo : Mapa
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
    static readonly string[] colores = { "Rojo", "Verde", "Turquesa", "Azul", "Violeta", "Morado" };
    // In the order dameCoordAdyacentes gives the neighbours.
    static readonly string[] direcciones = { "NW", "NE", "E", "SE", "SW", "W" };

    public override GameObject creaSeleccion(int colorJugador, Vector3Int coordenadasHex, bool esJugador)
    {
        if (colorJugador < 0 || colorJugador >= colores.Length) return null;
        string marca = !esJugador ? "5" : dameCoste(coordenadasHex) == 2 ? "2" : "1";
        return Instantiate(Resources.Load("Seleccion/Seleccion" + marca + colores[colorJugador]), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
    }

    /// <summary>
    /// One unit in the centre of the cell, one more for each point above 1 a quarter of the way
    /// toward a neighbour, and the player's banner.
    /// </summary>
    public override void colocaUnidades(int bandoJugador, int colorJugador, Vector3Int coordenadasHex, int turno)
    {
        string color = colores[colorJugador];
        int extra = damePuntos(coordenadasHex) - 1;
        Vector3 centro = grid.CellToWorld(coordenadasHex);
        creaUnidad("Unidades/Nilo" + color, centro, bandoJugador, "");

        // Directions toward the side's own cells first, then random others.
        List<string> libres = dameDireccionesOcupadas(coordenadasHex, bandoJugador);
        List<string> otras = new List<string>(direcciones);
        otras.RemoveAll(libres.Contains);
        while (libres.Count < extra)
        {
            string d = otras[Random.Range(0, otras.Count)];
            libres.Add(d);
            otras.Remove(d);
        }
        Vector3Int[] adyacentes = dameCoordAdyacentes(coordenadasHex);
        for (int i = 0; i < extra; i++)
        {
            string d = libres[Random.Range(0, libres.Count)];
            libres.Remove(d);
            creaUnidad("Unidades/Nilo" + color, Vector3.Lerp(centro, grid.CellToWorld(adyacentes[Array.IndexOf(direcciones, d)]), 0.25f), bandoJugador, d);
        }

        // The banner faces the middle of the map: N or S one time in four, else the diagonal.
        string lado = (coordenadasHex.y < 0 ? "N" : "S") + (Random.Range(0, 4) == 0 ? "" : coordenadasHex.x < 0 ? "E" : "W");
        Instantiate(Resources.Load("Estandartes/Estandarte" + color + lado), centro, Quaternion.identity);
    }

    void creaUnidad(string prefab, Vector3 posicion, int bando, string direccion)
    {
        GameObject o = Instantiate(Resources.Load(prefab), posicion, Quaternion.identity) as GameObject;
        Unidad u = o.GetComponent<Unidad>();
        u.mapa = this;
        u.bando = bando;
        dameNuevaDireccion(o, bando, direccion);
    }

    /// <summary>
    /// A unit walks to a neighbouring cell of its side, not straight back unless it must. In a pocket
    /// it heads for the side's nearest cell that can still grow; with nowhere to go it turns in place.
    /// </summary>
    public override void dameNuevaDireccion(GameObject o, int bando, string direccionDeseada = "")
    {
        Vector3Int hex = grid.WorldToCell(o.transform.position);
        Vector3Int[] adyacentes = dameCoordAdyacentes(hex);
        List<string> disponibles = dameDireccionesOcupadas(hex, bando);
        Unidad u = o.GetComponent<Unidad>();
        int i = Array.IndexOf(direcciones, u.direccion);
        if (disponibles.Count > 0)
        {
            if (disponibles.Count > 1 && i >= 0 && direccionDeseada == "")
                disponibles.Remove(direcciones[(i + 3) % 6]);
            u.direccion = disponibles.Contains(direccionDeseada) ? direccionDeseada : disponibles[Random.Range(0, disponibles.Count)];
            u.destino = grid.CellToWorld(adyacentes[Array.IndexOf(direcciones, u.direccion)]);
        }
        else if (bolsas.Contains(hex) && (i = haciaCamino(hex, adyacentes, bando)) >= 0)
        {
            u.direccion = direcciones[i];
            u.destino = grid.CellToWorld(adyacentes[i]);
        }
        else
        {
            i = Array.IndexOf(direcciones, u.direccion);
            u.direccion = i >= 0 ? direcciones[(i + 1) % 6] : direcciones[Random.Range(0, 6)];
            u.destino = Vector3.Lerp(grid.CellToWorld(hex), grid.CellToWorld(adyacentes[Array.IndexOf(direcciones, u.direccion)]), 0.4f);
        }
        u.animator.SetTrigger(u.direccion);
        u.velocidad = 0.25f;
    }

    // The passable neighbour closest to the side's nearest cell that can still grow, or -1.
    int haciaCamino(Vector3Int hex, Vector3Int[] adyacentes, int bando)
    {
        Vector3Int polo = Vector3Int.back;
        float dist = 999;
        foreach (Vector3Int p in dameCaminos(bando))
            if (Vector3Int.Distance(p, hex) < dist) { dist = Vector3Int.Distance(p, hex); polo = p; }
        int mejor = -1;
        dist = 999;
        for (int i = 0; i < 6; i++)
            if (dameCoste(adyacentes[i]) > 0 && Vector3Int.Distance(adyacentes[i], polo) < dist) { dist = Vector3Int.Distance(adyacentes[i], polo); mejor = i; }
        return mejor;
    }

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

        SettingsMap settings = new SettingsMap(seed, typeof(MapNilo), 2, biomes);
        mapa = (Map)Activator.CreateInstance(settings.Shape, settings);
        mapa.Generate();
    }

    public override void GeneraFromSave()
    {
        SerializableMapSettings guardado = SavedGame.current.mapSettings;
        List<SettingsBiome> biomes = new List<SettingsBiome>();
        foreach (SerializableBiome b in guardado.SerializableBiomes)
        {
            List<SettingsLandform> forms = new List<SettingsLandform>();
            foreach (var l in b.SerializableLandForms)
                forms.Add(new SettingsLandform(Type.GetType(l.type), l.distribution, l.quantity, l.order));
            biomes.Add(new SettingsBiome(b.uuid, b.name, b.minimumTileCount, forms));
        }
        SettingsMap settings = new SettingsMap(guardado.seed, Type.GetType(guardado.shape), guardado.worldLimitSize, biomes);
        mapa = (Map)Activator.CreateInstance(settings.Shape, settings);
        mapa.Generate();
    }

    /// <summary>
    /// River (2, 1, 0), banks beside it (1, 2, 0), farms (1, 3, 0) on a bank and (1, 2, 0) as a palm
    /// grove elsewhere, mesas (0, 0, 0), desert (1, 1, 0). Then the land is kept in one piece and the
    /// camera set from the highest cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        HashSet<Coords> rio = trazaNilo();
        float maxY = 0;
        foreach (Hexamap.Tile t in mapa.Tiles)
        {
            if (t.Biome.Name.Equals("__WORLDLIMITS__")) continue;
            Vector3Int c = celda(t);
            maxY = Mathf.Max(maxY, grid.CellToWorld(c).y);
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

        if (!unaSolaTierra(numJugadores, hexDesertYellowMesas00, hexDesertYellowMesas01)) return;

        float mitadDeHex = grid.cellSize.x / 2;
        Camera.main.GetComponent<Camara>().Inicia(-mitadDeHex / 2, maxY + mitadDeHex);
    }

    /// <summary>
    /// The river: a shortest way over the valley's land from its south end (lowest Y) to its north
    /// end, each step drawn among those that keep it shortest, so it winds a little.
    /// </summary>
    HashSet<Coords> trazaNilo()
    {
        HashSet<Coords> tierra = new HashSet<Coords>();
        Coords fuente = default, boca = default;
        foreach (Hexamap.Tile t in mapa.Tiles)
        {
            if (t.Biome.Name.Equals("__WORLDLIMITS__")) continue;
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

    // Tilemap cell of a map tile: X is the row, Y the column, odd rows one less.
    static Vector3Int celda(Hexamap.Tile t) => new Vector3Int(t.Coords.X % 2 == 0 ? t.Coords.Y : t.Coords.Y - 1, t.Coords.X, 0);

    // Draws one of the tiles at random and records cost, points and owner.
    void pon(Vector3Int c, Vector3Int info, params Tile[] tiles)
    {
        tilemapTierra.SetTile(c, tiles[mapa.RandomObject.Next(0, tiles.Length)]);
        infoHex[c] = info;
    }

    /// <summary>
    /// Keeps the passable land in one piece: pieces cut off from the largest, if fewer than two
    /// cells a player in all, are filled with mountains; more than that starts the map again.
    /// </summary>
    bool unaSolaTierra(int numJugadores, params Tile[] montanas)
    {
        List<List<Vector3Int>> islas = buscaIslas();
        islas.Sort((a, b) => b.Count - a.Count);
        int aisladas = 0;
        for (int i = 1; i < islas.Count; i++) aisladas += islas[i].Count;
        if (aisladas >= numJugadores * 2)
        {
            Debug.Log("REINICIANDO CREACION DE MAPA");
            Inicia(numJugadores);
            return false;
        }
        for (int i = 1; i < islas.Count; i++)
            foreach (Vector3Int c in islas[i]) pon(c, Vector3Int.zero, montanas);
        return true;
    }
}
