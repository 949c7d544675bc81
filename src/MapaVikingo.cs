using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;
using Random = UnityEngine.Random;

/// <summary>
/// A northern land (MapHexagonal) cut by fjords. Pine forests and hills cost 2, fjords and snowy
/// mountains cannot be entered, villages are worth 2 and those on the coast, the harbours, 3.
/// </summary>
public class MapaVikingo : Mapa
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

    // Colour names by player colour 0 to 5: the palette GameUtilities gives every scenario but
    // Tuareg and Nilo.
    static readonly string[] colores = { "Rojo", "Naranja", "Amarillo", "Turquesa", "Azul", "Violeta" };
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
        creaUnidad("Unidades/Vikingo" + color, centro, bandoJugador, "");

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
            creaUnidad("Unidades/Vikingo" + color, Vector3.Lerp(centro, grid.CellToWorld(adyacentes[Array.IndexOf(direcciones, d)]), 0.25f), bandoJugador, d);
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

        SettingsMap settings = new SettingsMap(seed, typeof(MapHexagonal), 2, biomes);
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
    /// Snowy mountains and fjords (0, 0, 0), pine forest (2, 1, 0), villages (1, 2, 0) or harbours
    /// (1, 3, 0) when they touch the sea, hills beside the mountains (2, 1, 0), beaches and plains
    /// (1, 1, 0). Then the land is kept in one piece and the camera set from the highest cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        float maxY = 0;
        foreach (Hexamap.Tile t in mapa.Tiles)
        {
            if (t.Biome.Name.Equals("__WORLDLIMITS__")) continue;
            Vector3Int c = celda(t);
            maxY = Mathf.Max(maxY, grid.CellToWorld(c).y);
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

        if (!unaSolaTierra(numJugadores, hexMountainSnow00, hexMountainSnow01)) return;

        float mitadDeHex = grid.cellSize.x / 2;
        Camera.main.GetComponent<Camara>().Inicia(-mitadDeHex / 2, maxY + mitadDeHex);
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
