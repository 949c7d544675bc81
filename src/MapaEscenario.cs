using System;
using System.Collections.Generic;
using UnityEngine;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;
using Random = UnityEngine.Random;

/// <summary>
/// What the Nilo, Feudal, Maya and Vikingo maps share: selection marks, units and their walk, the
/// map built again from a save, and the steps their Dibuja draw with.
/// </summary>
public abstract class MapaEscenario : Mapa
{
    // Colour names by player colour 0 to 5: the palette GameUtilities gives every scenario but
    // Tuareg and Nilo.
    static readonly string[] coloresComunes = { "Rojo", "Naranja", "Amarillo", "Turquesa", "Azul", "Violeta" };
    // In the order dameCoordAdyacentes gives the neighbours.
    static readonly string[] direcciones = { "NW", "NE", "E", "SE", "SW", "W" };

    // Colour names by player colour, as in the prefab names.
    protected virtual string[] colores => coloresComunes;
    // Path of the scenario's unit prefab, before the colour name.
    protected abstract string unidades { get; }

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
        creaUnidad(unidades + color, centro, bandoJugador, "");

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
            creaUnidad(unidades + color, Vector3.Lerp(centro, grid.CellToWorld(adyacentes[Array.IndexOf(direcciones, d)]), 0.25f), bandoJugador, d);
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
        generaMapa(new SettingsMap(guardado.seed, Type.GetType(guardado.shape), guardado.worldLimitSize, biomes));
    }

    // Builds and generates the map of the given settings.
    protected void generaMapa(SettingsMap settings)
    {
        mapa = (Map)Activator.CreateInstance(settings.Shape, settings);
        mapa.Generate();
    }

    // The map's tiles, those of the world's limits left out.
    protected IEnumerable<Hexamap.Tile> tierras()
    {
        foreach (Hexamap.Tile t in mapa.Tiles)
            if (!t.Biome.Name.Equals("__WORLDLIMITS__")) yield return t;
    }

    // Tilemap cell of a map tile: X is the row, Y the column, odd rows one less.
    protected static Vector3Int celda(Hexamap.Tile t) => new Vector3Int(t.Coords.X % 2 == 0 ? t.Coords.Y : t.Coords.Y - 1, t.Coords.X, 0);

    // Draws one of the tiles at random and records cost, points and owner.
    protected void pon(Vector3Int c, Vector3Int info, params Tile[] tiles)
    {
        tilemapTierra.SetTile(c, tiles[mapa.RandomObject.Next(0, tiles.Length)]);
        infoHex[c] = info;
    }

    /// <summary>
    /// Keeps the passable land in one piece: pieces cut off from the largest, if fewer than two
    /// cells a player in all, are filled with mountains; more than that starts the map again, from an empty tilemap.
    /// Then the camera is set from the highest cell.
    /// </summary>
    protected void unaSolaTierra(int numJugadores, params Tile[] montanas)
    {
        List<List<Vector3Int>> islas = buscaIslas();
        islas.Sort((a, b) => b.Count - a.Count);
        int aisladas = 0;
        for (int i = 1; i < islas.Count; i++) aisladas += islas[i].Count;
        if (aisladas >= numJugadores * 2)
        {
            Debug.Log("REINICIANDO CREACION DE MAPA");
            tilemapTierra.ClearAllTiles();
            Inicia(numJugadores);
            return;
        }
        for (int i = 1; i < islas.Count; i++)
            foreach (Vector3Int c in islas[i]) pon(c, Vector3Int.zero, montanas);

        float maxY = 0;
        foreach (Hexamap.Tile t in tierras()) maxY = Mathf.Max(maxY, grid.CellToWorld(celda(t)).y);
        float mitadDeHex = grid.cellSize.x / 2;
        Camera.main.GetComponent<Camara>().Inicia(-mitadDeHex / 2, maxY + mitadDeHex);
    }
}
