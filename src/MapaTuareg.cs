/*
 * Builds, paints and populates a one-biome desert hex map on a Unity tilemap, and steers the units
 * placed on it. Genera, or GeneraFromSave for a stored game, builds a Hexamap Map into mapa.
 * Dibuja then walks its tiles, paints tilemapTierra, records a Vector3Int per cell in infoHex and
 * applies ponPuntos to part of the plain oases. It then either sets up the camera or calls Inicia
 * to start over when the desert splits into separate groups. colocaUnidades instantiates a cell's
 * units and its banner and hands every new unit to dameNuevaDireccion, which sets the unit's
 * direccion, destino, animator trigger and velocidad. Prefabs come from Resources by path,
 * colorJugador 0 to 5 picks one of six colour variants, and all cell and world conversions go
 * through the shared grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Hexamap;
using Tile = UnityEngine.Tilemaps.Tile;
using Random = UnityEngine.Random;

/// <summary>
/// The grid, mapa, tilemapTierra, infoHex and bolsas members used below are not declared here and
/// are inherited from Mapa, as are helpers such as dameCoste, damePuntos, dameDireccionesOcupadas,
/// dameCaminos, buscaIslas and Inicia.
/// </summary>
public class MapaTuareg : Mapa
{
    /// <summary>
    /// Tile assets set in the Unity Inspector. Dibuja paints them by a random choice inside each
    /// group (base, dirt, dunes, oasis, hills, mesas, salt), so a field left unassigned leaves the
    /// cell empty whenever its number is drawn.
    /// </summary>
    [SerializeField] Tile hexDesertYellowBase00;
    [SerializeField] Tile hexDesertYellowBase01;
    [SerializeField] Tile hexDesertYellowBase02;
    [SerializeField] Tile hexDesertYellowBase03;
    [SerializeField] Tile hexDesertYellowCrater00;
    [SerializeField] Tile hexDesertYellowDirt00;
    [SerializeField] Tile hexDesertYellowDirt01;
    [SerializeField] Tile hexDesertYellowDirt02;
    [SerializeField] Tile hexDesertYellowDirt03;
    [SerializeField] Tile hexDesertYellowDirtDunes00;
    [SerializeField] Tile hexDesertYellowDirtDunes01;
    [SerializeField] Tile hexDesertYellowDirtDunes02;
    [SerializeField] Tile hexDesertYellowDirtDunes03;
    [SerializeField] Tile hexDesertYellowDirtOasis00;
    [SerializeField] Tile hexDesertYellowDirtOasis01;
    [SerializeField] Tile hexDesertYellowDirtOasis02;
    [SerializeField] Tile hexDesertYellowDirtOasis03;
    [SerializeField] Tile hexDesertYellowHills00;
    [SerializeField] Tile hexDesertYellowHills01;
    [SerializeField] Tile hexDesertYellowHills02;
    [SerializeField] Tile hexDesertYellowHills03;
    [SerializeField] Tile hexDesertYellowHillsOasis00;
    [SerializeField] Tile hexDesertYellowHillsOasis01;
    [SerializeField] Tile hexDesertYellowHillsOasis02;
    [SerializeField] Tile hexDesertYellowHillsOasis03;
    [SerializeField] Tile hexDesertYellowMesaLarge00;
    [SerializeField] Tile hexDesertYellowMesaLarge01;
    [SerializeField] Tile hexDesertYellowMesas00;
    [SerializeField] Tile hexDesertYellowMesas01;
    [SerializeField] Tile hexDesertYellowMesas02;
    [SerializeField] Tile hexDesertYellowMesas03;
    [SerializeField] Tile hexDesertYellowOasis00;
    [SerializeField] Tile hexDesertYellowOasis01;
    [SerializeField] Tile hexDesertYellowOasis02;
    [SerializeField] Tile hexDesertYellowOasis03;
    [SerializeField] Tile hexDesertYellowSaltFlat00;

    /// <summary>
    /// Instantiates a cell highlight prefab at the cell's world position and returns it. For the
    /// player, a dameCoste value of 2 picks the Seleccion2 variant and any other value picks the
    /// Seleccion1 variant. For anyone else the Seleccion5 variant is used. colorJugador picks the
    /// colour suffix, Rojo through Morado for 0 to 5. Any other value matches no case, and the
    /// method returns null.
    /// </summary>
    public override GameObject creaSeleccion(int colorJugador, Vector3Int coordenadasHex, bool esJugador)
    {
        GameObject seleccion = null;
        switch (colorJugador)
        {
            case 0:
                if (esJugador)
                {
                    if (dameCoste(coordenadasHex) == 2) seleccion = Instantiate(Resources.Load("Seleccion/Seleccion2Rojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else seleccion = Instantiate(Resources.Load("Seleccion/Seleccion1Rojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                    seleccion = Instantiate(Resources.Load("Seleccion/Seleccion5Rojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 1:
                if (esJugador)
                {
                    if (dameCoste(coordenadasHex) == 2) seleccion = Instantiate(Resources.Load("Seleccion/Seleccion2Verde"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else seleccion = Instantiate(Resources.Load("Seleccion/Seleccion1Verde"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                    seleccion = Instantiate(Resources.Load("Seleccion/Seleccion5Verde"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 2:
                if (esJugador)
                {
                    if (dameCoste(coordenadasHex) == 2) seleccion = Instantiate(Resources.Load("Seleccion/Seleccion2Turquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else seleccion = Instantiate(Resources.Load("Seleccion/Seleccion1Turquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                    seleccion = Instantiate(Resources.Load("Seleccion/Seleccion5Turquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 3:
                if (esJugador)
                {
                    if (dameCoste(coordenadasHex) == 2) seleccion = Instantiate(Resources.Load("Seleccion/Seleccion2Azul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else seleccion = Instantiate(Resources.Load("Seleccion/Seleccion1Azul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                    seleccion = Instantiate(Resources.Load("Seleccion/Seleccion5Azul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 4:
                if (esJugador)
                {
                    if (dameCoste(coordenadasHex) == 2) seleccion = Instantiate(Resources.Load("Seleccion/Seleccion2Violeta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else seleccion = Instantiate(Resources.Load("Seleccion/Seleccion1Violeta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                    seleccion = Instantiate(Resources.Load("Seleccion/Seleccion5Violeta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 5:
                if (esJugador)
                {
                    if (dameCoste(coordenadasHex) == 2) seleccion = Instantiate(Resources.Load("Seleccion/Seleccion2Morado"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else seleccion = Instantiate(Resources.Load("Seleccion/Seleccion1Morado"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                    seleccion = Instantiate(Resources.Load("Seleccion/Seleccion5Morado"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
        }
        return seleccion;
    }

    /// <summary>
    /// Places the units for one cell: a central unit at the cell centre, then puntos extra Tuareg
    /// units, each a quarter of the way toward a different neighbour, then a banner. Every unit
    /// gets this map and bandoJugador on its Unidad component, and dameNuevaDireccion gives it its
    /// first heading.
    /// </summary>
    public override void colocaUnidades(int bandoJugador, int colorJugador, Vector3Int coordenadasHex, int turno)
    {
        GameObject nuevoTuareg = null;
        // puntos counts the extra units beyond the central one. Example: damePuntos returning 3
        // gives puntos 2, so three units appear in all. A return of 1 gives 0 and a lone Semitico
        // unit. A return below 1 gives a negative puntos, a Tuareg central unit and no extras.
        int puntos = damePuntos(coordenadasHex) - 1;
        // With no extras the central unit uses the Semitico prefab of the player's colour; with
        // any other puntos it uses the Tuareg prefab.
        if (puntos == 0)
        {
            switch (colorJugador)
            {
                case 0:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/SemiticoRojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 1:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/SemiticoVerde"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 2:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/SemiticoTurquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 3:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/SemiticoAzul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 4:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/SemiticoVioleta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 5:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/SemiticoMorado"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
            }


        }
        else
        {
            switch (colorJugador)
            {
                case 0:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregRojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 1:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregVerde"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 2:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregTurquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 3:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregAzul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 4:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregVioleta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
                case 5:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregMorado"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;

                    break;
            }
        }
        // The prefab must carry a Unidad component. colorJugador must be 0 to 5: any other value
        // matches no case, leaves nuevoTuareg null and makes this line throw.
        nuevoTuareg.GetComponent<Unidad>().mapa = this;
        nuevoTuareg.GetComponent<Unidad>().bando = bandoJugador;

        // No preferred direction is passed, so dameNuevaDireccion picks the central unit's heading
        // from the list it builds for the cell.
        dameNuevaDireccion(nuevoTuareg, bandoJugador);

        // This list is the pool that the extras draw their offset directions from. Each extra
        // takes one entry and removes it, so the pool needs at least puntos entries.
        List<string> direccionesFree = dameDireccionesOcupadas(coordenadasHex, bandoJugador);
        // When the pool is short, each direction it holds first gets its opposite added, pairing
        // NW with SE, NE with SW and E with W. Example: with puntos 2 and a pool of just NE, SW is
        // added and the pool reaches 2 without any random filling.
        if (direccionesFree.Count < puntos)
        {
            // Completamos direcciones cuando se hacen huecos en sitios raros
            if (direccionesFree.Contains("NW") && !direccionesFree.Contains("SE")) direccionesFree.Add("SE");
            if (direccionesFree.Contains("NE") && !direccionesFree.Contains("SW")) direccionesFree.Add("SW");
            if (direccionesFree.Contains("E") && !direccionesFree.Contains("W")) direccionesFree.Add("W");
            // These three lines complete the pairs seen from the other side. Because the checks
            // run in order, a pool holding only SE gains NW here, and the Contains tests keep a
            // pair from being added twice.
            if (direccionesFree.Contains("SE") && !direccionesFree.Contains("NW")) direccionesFree.Add("NW");
            if (direccionesFree.Contains("SW") && !direccionesFree.Contains("NE")) direccionesFree.Add("NE");
            if (direccionesFree.Contains("W") && !direccionesFree.Contains("E")) direccionesFree.Add("E");


            // If mirroring still leaves too few entries, random directions from a full set of six
            // are appended until the pool holds puntos entries.
            if (direccionesFree.Count < puntos)
            {
                List<string> todasDirecciones = new List<string>();
                if (!todasDirecciones.Contains("NW")) todasDirecciones.Add("NW");
                if (!todasDirecciones.Contains("NE")) todasDirecciones.Add("NE");
                if (!todasDirecciones.Contains("E")) todasDirecciones.Add("E");
                if (!todasDirecciones.Contains("SE")) todasDirecciones.Add("SE");
                if (!todasDirecciones.Contains("SW")) todasDirecciones.Add("SW");
                if (!todasDirecciones.Contains("W")) todasDirecciones.Add("W");
                // Each draw removes the direction from todasDirecciones, so this loop never
                // appends the same direction twice.
                while (direccionesFree.Count < puntos)
                {
                    string dir = todasDirecciones[UnityEngine.Random.Range(0, todasDirecciones.Count)];
                    direccionesFree.Add(dir);
                    todasDirecciones.Remove(dir);
                }
            }
        }

        // En caso de varias tribus creamos varias unidades
        for (int i = 0; i < puntos; i++)
        {
            // Each extra takes a random pool entry. The entry is removed below, so the next extra
            // picks from what remains. Example: with pool {NE, SW, W} and puntos 2, the first
            // extra may take SW, leaving {NE, W} for the second.
            int r = Random.Range(0, direccionesFree.Count);
            string randomDir = direccionesFree[r];
            Vector3 newCellPosition = Vector3.zero;
            // All offsets are measured from the world position of the cell centre.
            Vector3 esteHex = grid.CellToWorld(coordenadasHex);

            // Neighbour offsets follow an offset-row layout where y is the row. On even rows the
            // north and south diagonals use columns x-1 and x; on odd rows they use x and x+1. E
            // and W stay on the same row at x+1 and x-1. Lerp by 0.25 sets each extra a quarter of
            // the way to that neighbour's centre. Example: a centre at (0,0,0) and an east
            // neighbour at (1,0,0) give (0.25,0,0).
            switch (randomDir)
            {
                case "NW":
                    // In C#, y % 2 is -1 for odd negative rows, so those rows also fail this test
                    // and take the odd-row offsets. This keeps the row parity consistent on both
                    // sides of zero.
                    if (coordenadasHex.y % 2 == 0)
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(-1, 1, 0)), 0.25f);

                    else
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(0, 1, 0)), 0.25f);
                    break;

                case "NE":
                    if (coordenadasHex.y % 2 == 0)
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(0, 1, 0)), 0.25f);

                    else
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(1, 1, 0)), 0.25f);
                    break;
                case "E":
                    newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(1, 0, 0)), 0.25f);
                    break;
                case "SE":
                    if (coordenadasHex.y % 2 == 0)
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(0, -1, 0)), 0.25f);

                    else
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(1, -1, 0)), 0.25f);
                    break;
                case "SW":
                    if (coordenadasHex.y % 2 == 0)
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(-1, -1, 0)), 0.25f);

                    else
                        newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(0, -1, 0)), 0.25f);
                    break;
                case "W":
                    newCellPosition = Vector3.Lerp(esteHex, grid.CellToWorld(coordenadasHex + new Vector3Int(-1, 0, 0)), 0.25f);
                    break;
            }

            direccionesFree.Remove(randomDir);
            // Extras always use the Tuareg prefab of the player's colour, never the Semitico one.
            switch (colorJugador)
            {
                case 0:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregRojo"), newCellPosition, Quaternion.identity) as GameObject;
                    break;
                case 1:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregVerde"), newCellPosition, Quaternion.identity) as GameObject;
                    break;
                case 2:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregTurquesa"), newCellPosition, Quaternion.identity) as GameObject;
                    break;
                case 3:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregAzul"), newCellPosition, Quaternion.identity) as GameObject;
                    break;
                case 4:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregVioleta"), newCellPosition, Quaternion.identity) as GameObject;
                    break;
                case 5:
                    nuevoTuareg = Instantiate(Resources.Load("Unidades/TuaregMorado"), newCellPosition, Quaternion.identity) as GameObject;
                    break;
            }
            nuevoTuareg.GetComponent<Unidad>().mapa = this;
            nuevoTuareg.GetComponent<Unidad>().bando = bandoJugador;

            // The extra sits less than halfway to the neighbour, so grid.WorldToCell inside
            // dameNuevaDireccion still maps it to coordenadasHex. Passing randomDir as the
            // preferred direction makes it keep heading toward that neighbour whenever that
            // direction is in its cell's list.
            dameNuevaDireccion(nuevoTuareg, bandoJugador, randomDir);
        }

        // The banner sits at the cell centre and is chosen only by colour, chance and the signs of
        // the cell coordinates.
        GameObject nuevo_estandarte = null;

        switch (colorJugador)
        {

            case 0:
                // Random.Range(0, 4) with integer bounds returns 0 to 3, so one call in four uses
                // the N or S banner and three in four use a diagonal one.
                if (Random.Range(0, 4) == 0)
                {
                    // Rows with y below 0 get the N variant, and rows with y of 0 or more get the
                    // S variant.
                    if (coordenadasHex.y < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteRojoN"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteRojoS"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                {
                    // The diagonal variant comes from the coordinate signs: y<0 and x<0 give NE,
                    // y<0 and x>=0 give NW, y>=0 and x<0 give SE, and the rest give SW. Example:
                    // cell (-3,-2) gets NE and cell (4,5) gets SW. Cases 1 to 5 below repeat this
                    // logic with their own colour names.
                    if (coordenadasHex.y < 0)
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteRojoNE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteRojoNW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteRojoSE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteRojoSW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                }
                break;
            case 1:
                if (Random.Range(0, 4) == 0)
                {
                    if (coordenadasHex.y < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVerdeN"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVerdeS"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                {
                    if (coordenadasHex.y < 0)
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVerdeNE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVerdeNW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVerdeSE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVerdeSW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                }
                break;
            case 2:
                if (Random.Range(0, 4) == 0)
                {
                    if (coordenadasHex.y < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteTurquesaN"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteTurquesaS"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                {
                    if (coordenadasHex.y < 0)
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteTurquesaNE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteTurquesaNW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteTurquesaSE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteTurquesaSW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                }
                break;
            case 3:
                if (Random.Range(0, 4) == 0)
                {
                    if (coordenadasHex.y < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteAzulN"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteAzulS"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                {
                    if (coordenadasHex.y < 0)
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteAzulNE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteAzulNW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteAzulSE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteAzulSW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                }
                break;
            case 4:
                if (Random.Range(0, 4) == 0)
                {
                    if (coordenadasHex.y < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVioletaN"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVioletaS"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                {
                    if (coordenadasHex.y < 0)
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVioletaNE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVioletaNW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVioletaSE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteVioletaSW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                }
                break;
            case 5:
                if (Random.Range(0, 4) == 0)
                {
                    if (coordenadasHex.y < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteMoradoN"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteMoradoS"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                }
                else
                {
                    if (coordenadasHex.y < 0)
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteMoradoNE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteMoradoNW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        if (coordenadasHex.x < 0) nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteMoradoSE"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                        else nuevo_estandarte = Instantiate(Resources.Load("Estandartes/EstandarteMoradoSW"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Chooses a unit's next heading from the cell under its position. It writes u.direccion,
    /// u.destino, an animator trigger named after the direction, and u.velocidad. When the cell
    /// lists no directions, a unit on a bolsas cell steps toward the nearest dameCaminos entry, and
    /// any other unit turns in place. Otherwise the unit moves to a full neighbour cell, taking
    /// direccionDeseada when that direction is given and available. An empty direccionDeseada means
    /// no preference.
    /// </summary>
    public override void dameNuevaDireccion(GameObject o, int bando, string direccionDeseada = "")
    {
        // The cell comes from the world position, so a unit offset less than halfway toward a
        // neighbour still resolves to its own cell.
        Vector3Int hex = grid.WorldToCell(o.transform.position);
        List<string> direccionesDisponibles = dameDireccionesOcupadas(hex, bando);
        Unidad u = o.GetComponent<Unidad>();

        // Set when the turn starts from an empty or unrecognised direction and is picked at
        // random.
        bool giroTuareg = false;

        if (direccionesDisponibles.Count == 0)
        {
            // Cells in bolsas make the unit head toward the nearest entry of dameCaminos(bando)
            // instead of turning in place.
            if (bolsas.Contains(hex))
            {
                // polo starts at Vector3Int.back, (0,0,-1), and dist starts at 999. With an empty
                // dameCaminos list, the neighbours are compared against (0,0,-1).
                Vector3Int polo = Vector3Int.back;
                float dist = 999;
                List<Vector3Int> postes = dameCaminos(bando);
                // Finds the nearest target by straight-line distance between cell coordinates, not
                // by path length. Ties keep the earlier entry because the test is strictly less.
                // Example: from (2,3), targets (5,3) and (2,0) are both 3 away, so whichever is
                // listed first wins.
                foreach (Vector3Int p in postes)
                {
                    if (Vector3Int.Distance(p, hex) < dist)
                    {
                        dist = Vector3Int.Distance(p, hex);
                        polo = p;
                    }
                }

                // Of the six neighbours, only those with a dameCoste above 0 are candidates. The
                // one nearest polo is chosen, and ties again go to the lower index.
                Vector3Int[] adyacentes = dameCoordAdyacentes(hex);
                dist = 999;
                int index=-1;

                for (int i = 0; i < 6; i++)
                {
                    if (dameCoste(adyacentes[i]) > 0) if (Vector3Int.Distance(adyacentes[i], polo) < dist)
                        {
                            dist = Vector3Int.Distance(adyacentes[i], polo);
                            index = i;
                        }
                }
                // Unlike the turn in place below, this destino is the neighbour's centre itself,
                // so the unit leaves its cell.
                u.destino = grid.CellToWorld(adyacentes[index]);
                // The index becomes a name in the order NW, NE, E, SE, SW, W. This mapping
                // therefore relies on dameCoordAdyacentes returning neighbours in that order.
                switch (index)
                {
                    case 0:
                        u.direccion = "NW";
                        break;
                    case 1:
                        u.direccion = "NE";
                        break;
                    case 2:
                        u.direccion = "E";
                        break;
                    case 3:
                        u.direccion = "SE";
                        break;
                    case 4:
                        u.direccion = "SW";
                        break;
                    case 5:
                        u.direccion = "W";
                        break;
                }
                u.animator.SetTrigger(u.direccion);



            }
            else // Sin casillas disponbles y no hay que volver a bolsa
            {
                // With no listed direction and no bolsas cell, the unit turns one step clockwise:
                // NW to NE, NE to E, and on round to W back to NW.
                switch (u.direccion)
                {
                    case "NW":
                        u.direccion = "NE";
                        break;
                    case "NE":
                        u.direccion = "E";
                        break;
                    case "E":
                        u.direccion = "SE";
                        break;
                    case "SE":
                        u.direccion = "SW";
                        break;
                    case "SW":
                        u.direccion = "W";
                        break;
                    case "W":
                        u.direccion = "NW";
                        break;
                    // An empty or unrecognised direction gets a random one instead, and giroTuareg
                    // records that.
                    default:
                        string[] giros = { "NW", "NE", "E", "SE", "SW", "W" };
                        u.direccion = giros[Random.Range(0, giros.Length)];
                        giroTuareg = true;
                        break;
                }

                // The turn moves the unit only 40 per cent of the way toward the new neighbour.
                // The shared edge of two hexes lies halfway between their centres, so destino
                // stays inside the current cell and the next call resolves the same hex. Neighbour
                // offsets use the same row parity as in colocaUnidades.
                Vector3 esteHex = grid.CellToWorld(hex);
                switch (u.direccion)
                {
                    case "NW":
                        if (hex.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(-1, 1, 0)), 0.4f);

                        }
                        else
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(0, 1, 0)), 0.4f);
                        }
                        break;

                    case "NE":
                        if (hex.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(0, 1, 0)), 0.4f);

                        }
                        else
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(1, 1, 0)), 0.4f);
                        }
                        break;

                    case "E":
                        u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(1, 0, 0)), 0.4f);
                        break;

                    case "SE":
                        if (hex.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(0, -1, 0)), 0.4f);

                        }
                        else
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(1, -1, 0)), 0.4f);
                        }
                        break;

                    case "SW":
                        if (hex.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(-1, -1, 0)), 0.4f);

                        }
                        else
                        {
                            u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(0, -1, 0)), 0.4f);
                        }
                        break;
                    case "W":
                        u.destino = Vector3.Lerp(esteHex, grid.CellToWorld(hex + new Vector3Int(-1, 0, 0)), 0.4f);
                        break;
                }

                // Both branches fire the trigger named by the new direction; the switch passes
                // only the six known names.
                if (!giroTuareg) //giros normales
                {
                    switch (u.direccion)
                    {
                        case "NW":
                            u.animator.SetTrigger("NW");
                            break;

                        case "NE":
                            u.animator.SetTrigger("NE");
                            break;

                        case "E":
                            u.animator.SetTrigger("E");
                            break;

                        case "SE":
                            u.animator.SetTrigger("SE");
                            break;

                        case "SW":
                            u.animator.SetTrigger("SW");
                            break;
                        case "W":
                            u.animator.SetTrigger("W");
                            break;
                    }
                }
                else //giro tuareg
                    u.animator.SetTrigger(u.direccion);
            }
        }
        else
        {
            // When there is more than one choice, a current heading and no preference, the
            // opposite of the current heading is dropped so the unit does not turn straight back.
            // Example: heading E with {W, NE} listed leaves {NE}. With a single choice nothing is
            // dropped, so a reversal can still happen at a dead end.
            if (direccionesDisponibles.Count > 1 && u.direccion != "" && direccionDeseada == "")
            {
                string evitar = "";
                switch (u.direccion)
                {
                    case "NW":
                        evitar = "SE";
                        break;

                    case "NE":
                        evitar = "SW";
                        break;

                    case "E":
                        evitar = "W";
                        break;
                    case "SE":
                        evitar = "NW";
                        break;

                    case "SW":
                        evitar = "NE";
                        break;

                    case "W":
                        evitar = "E";
                        break;

                }
                direccionesDisponibles.Remove(evitar);
            }
            // A preferred direction is used only if it is in the list. Otherwise a random entry is
            // taken from the list as filtered above.
            if (direccionDeseada != "" && direccionesDisponibles.Contains(direccionDeseada))
                u.direccion = direccionDeseada;
            else
                u.direccion = direccionesDisponibles[UnityEngine.Random.Range(0, direccionesDisponibles.Count)];


            // Here destino is the full centre of the chosen neighbour, using the same even and odd
            // row offsets as elsewhere.
            switch (u.direccion)
            {
                case "NW":
                    if (hex.y % 2 == 0)
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(-1, 1, 0));

                    }
                    else
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(0, 1, 0));
                    }
                    break;

                case "NE":
                    if (hex.y % 2 == 0)
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(0, 1, 0));

                    }
                    else
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(1, 1, 0));
                    }
                    break;

                case "E":
                    u.destino = grid.CellToWorld(hex + new Vector3Int(1, 0, 0));
                    break;

                case "SE":
                    if (hex.y % 2 == 0)
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(0, -1, 0));

                    }
                    else
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(1, -1, 0));
                    }
                    break;

                case "SW":
                    if (hex.y % 2 == 0)
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(-1, -1, 0));

                    }
                    else
                    {
                        u.destino = grid.CellToWorld(hex + new Vector3Int(0, -1, 0));
                    }
                    break;
                case "W":
                    u.destino = grid.CellToWorld(hex + new Vector3Int(-1, 0, 0));
                    break;
            }
            u.animator.SetTrigger(u.direccion);
        }
        // Every path ends by setting the same speed.
        u.velocidad = 0.25f;
    }

    /// <summary>
    /// Builds a new Map from fixed settings: one desert biome whose minimum tile count grows with
    /// the number of players. The biome has mountain, plain, oasis and salt landforms, and the map
    /// uses a rectangular shape and the given seed. The result replaces mapa, which Dibuja reads
    /// afterwards.
    /// </summary>
    public override void Genera(int numJugadores, int seed = 0)
    {
        List<SettingsBiome> biomes = new List<SettingsBiome>();
        List<SettingsLandform> forms;


        // Example: 2 players give size 150, and 4 players give 250.
        int size = (50 + (numJugadores) * 50);

        forms = new List<SettingsLandform>();
        // GeneraFromSave spells out the argument order as type, distribution, quantity, order. By
        // that order, mountains get distribution 7, quantity 0 and order 5, while plain uses the
        // constructor's defaults.
        forms.Add(new SettingsLandform(Type.GetType("Hexamap.LandformMountains"), 7, 0, 5));
        forms.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));
        // Oasis and salt counts scale with size through integer division. Example: size 250 gives
        // 12 for oasis and 3 for salt; size 100 gives 5 and 1.
        forms.Add(new SettingsLandform(Type.GetType("Hexamap.LandformOasis"), 0, size / 20, 10));
        forms.Add(new SettingsLandform(Type.GetType("Hexamap.LandformSalt"), 0, size / 75, 15));

        // The biome name DESIERTO must match the check in Dibuja, which paints only tiles of that
        // biome.
        biomes.Add(new SettingsBiome(Guid.NewGuid().ToString(), "DESIERTO", size, forms));

        // The third argument is the value that GeneraFromSave fills from worldLimitSize. The shape
        // type is resolved from its name at run time.
        SettingsMap settings = new SettingsMap(seed, Type.GetType("Hexamap.MapRectangular"), 2, biomes);

        // Activator builds the shape type through a constructor that takes the settings, so that
        // type must provide one.
        this.mapa = (Map)Activator.CreateInstance(settings.Shape, settings);
        this.mapa.Generate();
    }

    /// <summary>
    /// Rebuilds mapa from the settings stored in SavedGame.current instead of the fixed values of
    /// Genera. It passes the saved seed, shape name and world limit size, plus each biome's uuid,
    /// name, minimum tile count and landforms.
    /// </summary>
    public override void GeneraFromSave()
    {
        List<SettingsBiome> biomes = new List<SettingsBiome>();
        List<SettingsLandform> forms;

        SerializableMapSettings mapSet = SavedGame.current.mapSettings;

        foreach (SerializableBiome serializableBiome in mapSet.SerializableBiomes)
        {
            forms = new List<SettingsLandform>();
            // Each saved landform holds a type name, a distribution, a quantity and an order,
            // given to SettingsLandform in that order.
            foreach ((string type, int distribution, int quantity, int order) a in serializableBiome.SerializableLandForms)
            {
                forms.Add(new SettingsLandform(Type.GetType(a.type), a.distribution, a.quantity, a.order));
            }
            biomes.Add(new SettingsBiome(serializableBiome.uuid, serializableBiome.name, serializableBiome.minimumTileCount, forms));
        }

        SettingsMap settings = new SettingsMap(mapSet.seed, Type.GetType(mapSet.shape), mapSet.worldLimitSize, biomes);

        this.mapa = (Map)Activator.CreateInstance(settings.Shape, settings);
        this.mapa.Generate();
    }

    /// <summary>
    /// Paints every desert tile of mapa, records a Vector3Int per cell in infoHex and applies
    /// ponPuntos to a third of the plain oases. It then checks that the desert forms one connected
    /// group before setting up the camera. If there are two groups and few cells lie outside the
    /// largest, those cells are filled with mesas. Any other split restarts map creation through
    /// Inicia.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        Vector3Int hex_coord;
        // Collects oasis tiles that do not border mountains; a share of them is repainted after
        // the loop.
        List<Hexamap.Tile> tileSinPuntos = new List<Hexamap.Tile>();

        // Tracks the highest world y among the painted cells, which bounds the camera. Starting at
        // 0 keeps the value at 0 or above.
        float maxYCoord = 0;

        foreach (Hexamap.Tile infoTile in mapa.Tiles)
        {
            // Converts Hexamap coordinates to tilemap cells: Coords.X becomes the row (y) and
            // Coords.Y the column (x), with odd X rows shifted one column left. Example: Coords
            // (3,5) maps to (4,3,0) and Coords (2,5) to (5,2,0). The same formula is repeated for
            // the oases below and must stay in step with this one.
            hex_coord = new Vector3Int(infoTile.Coords.X % 2 == 0 ? infoTile.Coords.Y : infoTile.Coords.Y - 1, infoTile.Coords.X, 0);

            string terreno = infoTile.Landform.GetType().ToString();
            // World-limit tiles are neither painted nor added to infoHex; tiles from any other
            // biome are only logged.
            if (infoTile.Biome.Name.Equals("__WORLDLIMITS__"))
            {

            }
            else if (infoTile.Biome.Name.Equals("DESIERTO"))
            {
                Vector3 posicion = grid.CellToWorld(hex_coord);
                if (posicion.y > maxYCoord) maxYCoord = posicion.y;
                if (terreno.Equals("Hexamap.LandformMountains"))
                {
                    // A ten-way draw from mapa.RandomObject rather than UnityEngine.Random. Each
                    // of the four Mesas tiles takes two values (20 per cent each), and each
                    // MesaLarge tile takes one (10 per cent).
                    switch (mapa.RandomObject.Next(0, 10))
                    {
                        case 0:
                        case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowMesas00); break;
                        case 2:
                        case 3: tilemapTierra.SetTile(hex_coord, hexDesertYellowMesas01); break;
                        case 4:
                        case 5: tilemapTierra.SetTile(hex_coord, hexDesertYellowMesas02); break;
                        case 6:
                        case 7: tilemapTierra.SetTile(hex_coord, hexDesertYellowMesas03); break;
                        case 8: tilemapTierra.SetTile(hex_coord, hexDesertYellowMesaLarge00); break;
                        case 9: tilemapTierra.SetTile(hex_coord, hexDesertYellowMesaLarge01); break;
                    }
                    // Each painted cell stores a Vector3Int in infoHex. Mountains and salt get
                    // (0,0,0), oasis next to mountains (2,2,0), other oasis (1,2,0), plain next to
                    // mountains (2,1,0) and other plain (1,1,0).
                    infoHex.Add(hex_coord, new Vector3Int(0, 0, 0));
                }
                else if (terreno.Equals("Hexamap.LandformOasis"))
                {
                    // Oasis cells that esTransicionLandform reports as bordering mountains get
                    // hill oasis art. The rest get dirt oasis art and join tileSinPuntos.
                    if (esTransicionLandform(infoTile, "Hexamap.LandformMountains"))
                    {
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0: tilemapTierra.SetTile(hex_coord, hexDesertYellowHillsOasis00); break;
                            case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowHillsOasis01); break;
                            case 2: tilemapTierra.SetTile(hex_coord, hexDesertYellowHillsOasis02); break;
                            case 3: tilemapTierra.SetTile(hex_coord, hexDesertYellowHillsOasis03); break;
                        }
                        infoHex.Add(hex_coord, new Vector3Int(2, 2, 0));
                    }
                    else
                    {
                        tileSinPuntos.Add(infoTile);
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtOasis00); break;
                            case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtOasis01); break;
                            case 2: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtOasis02); break;
                            case 3: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtOasis03); break;
                        }
                        infoHex.Add(hex_coord, new Vector3Int(1, 2, 0));
                    }
                }
                else if (terreno.Equals("Hexamap.LandformSalt"))
                {
                    // Salt cells are split evenly between the salt flat tile and the crater tile.
                    switch (mapa.RandomObject.Next(0, 2))
                    {
                        case 0: tilemapTierra.SetTile(hex_coord, hexDesertYellowSaltFlat00); break;
                        case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowCrater00); break;
                    }
                    infoHex.Add(hex_coord, new Vector3Int(0, 0, 0));

                }
                else
                {
                    // Plain and any other landform land here. Next to mountains they get hill art;
                    // elsewhere they get one of twelve base, dirt and dune tiles, at one in twelve
                    // each.
                    if (esTransicionLandform(infoTile, "Hexamap.LandformMountains"))
                    {
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0: tilemapTierra.SetTile(hex_coord, hexDesertYellowHills00); break;
                            case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowHills01); break;
                            case 2: tilemapTierra.SetTile(hex_coord, hexDesertYellowHills02); break;
                            case 3: tilemapTierra.SetTile(hex_coord, hexDesertYellowHills03); break;
                        }
                        infoHex.Add(hex_coord, new Vector3Int(2, 1, 0));
                    }
                    else
                    {
                        switch (mapa.RandomObject.Next(0, 12))
                        {
                            case 0: tilemapTierra.SetTile(hex_coord, hexDesertYellowBase00); break;
                            case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowBase01); break;
                            case 2: tilemapTierra.SetTile(hex_coord, hexDesertYellowBase02); break;
                            case 3: tilemapTierra.SetTile(hex_coord, hexDesertYellowBase03); break;
                            case 4: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirt00); break;
                            case 5: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirt01); break;
                            case 6: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirt02); break;
                            case 7: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirt03); break;
                            case 8: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtDunes00); break;
                            case 9: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtDunes01); break;
                            case 10: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtDunes02); break;
                            case 11: tilemapTierra.SetTile(hex_coord, hexDesertYellowDirtDunes03); break;
                        }
                        infoHex.Add(hex_coord, new Vector3Int(1, 1, 0));
                    }
                }
            }
            else Debug.Log("ERROR bioma: " + infoTile.Biome.Name);
        }

        // With at least two candidates, a third of them, by integer division, are repainted with
        // oasis tiles and given ponPuntos with 3. Example: 7 candidates give 2 repainted cells,
        // and 2 candidates give 0.
        if (tileSinPuntos.Count > 1)
        {
            int oasis = tileSinPuntos.Count / 3;
            while (oasis > 0)
            {
                // Cells are drawn without replacement: the chosen entry is removed below, so no
                // cell is picked twice.
                int r = mapa.RandomObject.Next(0, tileSinPuntos.Count);
                hex_coord = new Vector3Int(tileSinPuntos[r].Coords.X % 2 == 0 ? tileSinPuntos[r].Coords.Y : tileSinPuntos[r].Coords.Y - 1, tileSinPuntos[r].Coords.X, 0);
                switch (mapa.RandomObject.Next(0, 4))
                {
                    case 0: tilemapTierra.SetTile(hex_coord, hexDesertYellowOasis00); break;
                    case 1: tilemapTierra.SetTile(hex_coord, hexDesertYellowOasis01); break;
                    case 2: tilemapTierra.SetTile(hex_coord, hexDesertYellowOasis02); break;
                    case 3: tilemapTierra.SetTile(hex_coord, hexDesertYellowOasis03); break;
                }
                // A ponPuntos return of -1 is only logged, and the tile stays repainted.
                if (ponPuntos(hex_coord, 3) == -1) Debug.Log("ERROR PONIENDO PUNTOS OASIS");
                tileSinPuntos.RemoveAt(r);
                oasis--;
            }
        }

        // buscaIslas returns groups of cells; more than one group means the desert is split.
        List<List<Vector3Int>> grupos = buscaIslas();

        if (grupos.Count > 1) // Mas de un grupo indica que el paisaje de desierto es disjunto
        {
            // Exactly two groups can be repaired; three or more groups restart at once.
            if (grupos.Count < 3) // NO llegamos por si acaso no viene bien dar Vaquitas y consume mucho poner Tuaregs
            {
                // Las clasificamos por tamaño
                int mayorGrupo = -1;

                // Finds the largest group by cell count. On a tie the earlier group stays largest
                // because the test is strictly greater.
                int grande = -1;
                for (int i = 0; i < grupos.Count; i++)
                    if (grupos[i].Count > grande)
                    {
                        mayorGrupo = i;
                        grande = grupos[i].Count;
                    }

                // Calculamos el numero de celdas de grupos que no son el mayor
                int mini = 0;
                // Example: groups of 140 and 4 cells with 3 players give mini 4, which is below 6,
                // so the 4 cells become mesas. A 7-cell group would restart instead.
                for (int i = 0; i < grupos.Count; i++)
                    if (i != mayorGrupo)
                        mini += grupos[i].Count;
                Debug.Log("Hay " + mini + " hexagonos aislados");
                // Cuando hay pocas celdas en grupos "menores"
                if (mini < numJugadores * 2) // En muchos casos se pierde un tuareg, numJugadores*2 es medio calculado
                {
                    // Los rellenamos de montañas y nos olvidamos
                    Debug.Log("Rellenando hexagonos aislados con montañas");
                    // Each cell outside the largest group gets mesa art with the same weights as
                    // mountains, and its infoHex entry is set to (0,0,0) through the indexer.
                    for (int i = 0; i < grupos.Count; i++)
                        if (i != mayorGrupo)
                            for (int j = 0; j < grupos[i].Count; j++)
                            {
                                Vector3Int coord = grupos[i][j];
                                switch (mapa.RandomObject.Next(0, 10))
                                {
                                    case 0:
                                    case 1: tilemapTierra.SetTile(coord, hexDesertYellowMesas00); break;
                                    case 2:
                                    case 3: tilemapTierra.SetTile(coord, hexDesertYellowMesas01); break;
                                    case 4:
                                    case 5: tilemapTierra.SetTile(coord, hexDesertYellowMesas02); break;
                                    case 6:
                                    case 7: tilemapTierra.SetTile(coord, hexDesertYellowMesas03); break;
                                    case 8: tilemapTierra.SetTile(coord, hexDesertYellowMesaLarge00); break;
                                    case 9: tilemapTierra.SetTile(coord, hexDesertYellowMesaLarge01); break;
                                }
                                infoHex[coord] = new Vector3Int(0, 0, 0);
                            }
                }
                else // Reiniciamos la creacion desde cero
                {
                    Debug.Log("REINICIANDO CREACION DE MAPA");
                    // Inicia is called with seed argument 0, and the method returns at once, so
                    // this call skips the camera setup below.
                    Inicia(numJugadores, 0);
                    return;
                }
            }
            else
            {
                Debug.Log("REINICIANDO CREACION DE MAPA");
                Inicia(numJugadores, 0);
                return;
            }
        }

        // The camera gets half of half a cell width, negated, as one bound, and the highest cell y
        // plus half a cell width as the other. Example: cellSize.x 1 and a top cell at y 12 give
        // Inicia(-0.25, 12.5).
        float mitadDeHex = grid.cellSize.x / 2;
        maxYCoord += mitadDeHex; // La distancia de punta a punta del hexagono es mayor, sumamos un poco más. 
        Camera.main.GetComponent<Camara>().Inicia(-mitadDeHex / 2, maxYCoord);
    }
}
