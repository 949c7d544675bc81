/*
 * Builds and runs an ice-themed hex board. Genera or GeneraFromSave configure and generate a
 * Hexamap map with two biomes, HIELO and DESHIELO, and one of them must run first, because Dibuja
 * reads the mapa they leave behind. Dibuja paints each generated tile onto tilemapTierra, fills
 * infoHex with a Vector3Int per cell, turns some hill cells into caves, and then patches or
 * rejects maps whose cells buscaIslas splits into more than one group. After that, esOcupable
 * decides where a side may place a piece, colocaUnidades spawns a group of colored units and a
 * menhir on a cell, and dameNuevaDireccion gives each unit its next heading and destination, all
 * using the same six direction names and the same row-parity neighbour offsets.
 */
using Hexamap;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;
using Tile = UnityEngine.Tilemaps.Tile;

/// <summary>
/// Each serialized Tile below is assigned in the inspector and painted by Dibuja. The cave swap and
/// esOcupable later recognise tiles by substrings of their asset names, not by these field names.
/// </summary>
public class MapaHielo : Mapa
{
    #region "TILES DE TERRENO"
    /// <summary>
    /// Snow-covered variants paint HIELO cells, with a four-way draw choosing among each group of
    /// four. The four snowy mountains also fill the small cell groups that Dibuja keeps.
    /// </summary>
    [SerializeField]
    Tile hexMountainSnow00;
    [SerializeField]
    Tile hexMountainSnow01;
    [SerializeField]
    Tile hexMountainSnow02;
    [SerializeField]
    Tile hexMountainSnow03;
    [SerializeField]
    Tile hexForestPineSnowCovered00;
    [SerializeField]
    Tile hexForestPineSnowCovered01;
    [SerializeField]
    Tile hexForestPineSnowCovered02;
    [SerializeField]
    Tile hexForestPineSnowCovered03;
    [SerializeField]
    Tile hexHillsColdSnowCovered00;
    [SerializeField]
    Tile hexHillsColdSnowCovered01;
    [SerializeField]
    Tile hexHillsColdSnowCovered02;
    [SerializeField]
    Tile hexHillsColdSnowCovered03;
    [SerializeField]
    Tile hexPlainsColdSnowCovered00;
    [SerializeField]
    Tile hexPlainsColdSnowCovered01;
    [SerializeField]
    Tile hexPlainsColdSnowCovered02;
    [SerializeField]
    Tile hexPlainsColdSnowCovered03;

    /// <summary>
    /// Transition variants paint DESHIELO forest, hill and plain cells that esTransicionBioma
    /// reports as bordering HIELO, plus the pond used for salt cells on that border.
    /// </summary>
    [SerializeField]
    Tile hexForestPineSnowTransition00;
    [SerializeField]
    Tile hexForestPineSnowTransition01;
    [SerializeField]
    Tile hexForestPineSnowTransition02;
    [SerializeField]
    Tile hexForestPineSnowTransition03;
    [SerializeField]
    Tile hexPlainsColdSnowTransitionPond00;
    [SerializeField]
    Tile hexHillsColdSnowTransition00;
    [SerializeField]
    Tile hexHillsColdSnowTransition01;
    [SerializeField]
    Tile hexHillsColdSnowTransition02;
    [SerializeField]
    Tile hexHillsColdSnowTransition03;
    [SerializeField]
    Tile hexPlainsColdSnowTransition00;
    [SerializeField]
    Tile hexPlainsColdSnowTransition01;
    [SerializeField]
    Tile hexPlainsColdSnowTransition02;
    [SerializeField]
    Tile hexPlainsColdSnowTransition03;

    /// <summary>
    /// Snowless variants paint DESHIELO cells: mountains on every DESHIELO cell, and forest, hills
    /// and plains only away from the HIELO border. hexPlainsColdPond00 serves salt cells off the
    /// border and hexColdHenge00 every oasis cell.
    /// </summary>
    [SerializeField]
    Tile hexMountain00;
    [SerializeField]
    Tile hexMountain01;
    [SerializeField]
    Tile hexMountain02;
    [SerializeField]
    Tile hexMountain03;
    [SerializeField]
    Tile hexForestPine00;
    [SerializeField]
    Tile hexForestPine01;
    [SerializeField]
    Tile hexForestPine02;
    [SerializeField]
    Tile hexForestPine03;
    [SerializeField]
    Tile hexHillsCold00;
    [SerializeField]
    Tile hexHillsCold01;
    [SerializeField]
    Tile hexHillsCold02;
    [SerializeField]
    Tile hexHillsCold03;
    [SerializeField]
    Tile hexPlainsCold00;
    [SerializeField]
    Tile hexPlainsCold01;
    [SerializeField]
    Tile hexPlainsCold02;
    [SerializeField]
    Tile hexPlainsCold03;
    [SerializeField]
    Tile hexPlainsColdPond00;
    [SerializeField]
    Tile hexColdHenge00;

    /// <summary>
    /// Cave replacements, one for each hill family. Their asset names must contain "Cave", because
    /// on turn 0 esOcupable only accepts tiles whose name does.
    /// </summary>
    [SerializeField]
    Tile hexHillsColdCave;
    [SerializeField]
    Tile hexHillsColdSnowTransitionCave;
    [SerializeField]
    Tile hexHillsColdSnowCoveredCave;
    #endregion

    #region "OVERRIDES"
    /// <summary>
    /// Spawns the selection marker prefab at a cell, in the color given by colorJugador from 0 to
    /// 5. For the player, a dameCoste of 2 loads the Seleccion2 prefab and any other cost loads
    /// Seleccion1. For anyone else it is always the Seleccion5 prefab. A color outside 0 to 5
    /// matches no case and returns null, and so does a loaded asset that is not a GameObject.
    /// </summary>
    public override GameObject creaSeleccion(int colorJugador, Vector3Int coordenadasHex, bool esJugador)
    {
        GameObject info = null;
        switch (colorJugador)
        {
            case 0:
                if (esJugador)
                    info = Instantiate(dameCoste(coordenadasHex) == 2 ? Resources.Load("Seleccion/Seleccion2Rojo") : Resources.Load("Seleccion/Seleccion1Rojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                else
                    info = Instantiate(Resources.Load("Seleccion/Seleccion5Rojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 1:
                if (esJugador)
                    info = Instantiate(dameCoste(coordenadasHex) == 2 ? Resources.Load("Seleccion/Seleccion2Naranja") : Resources.Load("Seleccion/Seleccion1Naranja"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                else
                    info = Instantiate(Resources.Load("Seleccion/Seleccion5Naranja"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 2:
                // Example: colorJugador 2, esJugador true, on a cell where dameCoste returns 2
                // spawns Seleccion/Seleccion2Amarillo at that cell's world position.
                if (esJugador)
                    info = Instantiate(dameCoste(coordenadasHex) == 2 ? Resources.Load("Seleccion/Seleccion2Amarillo") : Resources.Load("Seleccion/Seleccion1Amarillo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                else
                    info = Instantiate(Resources.Load("Seleccion/Seleccion5Amarillo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 3:
                if (esJugador)
                    info = Instantiate(dameCoste(coordenadasHex) == 2 ? Resources.Load("Seleccion/Seleccion2Turquesa") : Resources.Load("Seleccion/Seleccion1Turquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                else
                    info = Instantiate(Resources.Load("Seleccion/Seleccion5Turquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 4:
                if (esJugador)
                    info = Instantiate(dameCoste(coordenadasHex) == 2 ? Resources.Load("Seleccion/Seleccion2Azul") : Resources.Load("Seleccion/Seleccion1Azul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                else
                    info = Instantiate(Resources.Load("Seleccion/Seleccion5Azul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
            case 5:
                if (esJugador)
                    info = Instantiate(dameCoste(coordenadasHex) == 2 ? Resources.Load("Seleccion/Seleccion2Violeta") : Resources.Load("Seleccion/Seleccion1Violeta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                else
                    info = Instantiate(Resources.Load("Seleccion/Seleccion5Violeta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                break;
        }
        return info;
    }

    //Metodo para colocar piezas en el tablero
    public override void colocaUnidades(int bandoJugador, int colorJugador, Vector3Int coordenadasHex, int turno)
    {
        GameObject info = null;
        // Number of extra units placed around the central one, which is damePuntos minus one. A
        // cell worth 3 gets two extras. A cell worth 1 gets none, and the placement loop below
        // never runs.
        int numPiezas = damePuntos(coordenadasHex) - 1;
        // A fair coin picks between the Moreno and Rubio prefab for the central unit, and each
        // extra unit below flips its own coin.
        if (Random.Range(0, 2) == 0)
        {
            switch (colorJugador)
            {
                case 0:
                    info = Instantiate(Resources.Load("Unidades/MorenoRojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 1:
                    info = Instantiate(Resources.Load("Unidades/MorenoNaranja"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 2:
                    info = Instantiate(Resources.Load("Unidades/MorenoAmarillo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 3:
                    info = Instantiate(Resources.Load("Unidades/MorenoTurquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 4:
                    info = Instantiate(Resources.Load("Unidades/MorenoAzul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 5:
                    info = Instantiate(Resources.Load("Unidades/MorenoVioleta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
            }
        }
        else
        {
            switch (colorJugador)
            {
                case 0:
                    info = Instantiate(Resources.Load("Unidades/RubioRojo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 1:
                    info = Instantiate(Resources.Load("Unidades/RubioNaranja"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 2:
                    info = Instantiate(Resources.Load("Unidades/RubioAmarillo"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 3:
                    info = Instantiate(Resources.Load("Unidades/RubioTurquesa"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 4:
                    info = Instantiate(Resources.Load("Unidades/RubioAzul"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
                case 5:
                    info = Instantiate(Resources.Load("Unidades/RubioVioleta"), grid.CellToWorld(coordenadasHex), Quaternion.identity) as GameObject;
                    break;
            }
        }
        //Información
        info.GetComponent<Unidad>().mapa = this;
        info.GetComponent<Unidad>().bando = bandoJugador;
        // The central unit gets its heading with no desired direction, so dameNuevaDireccion
        // applies its normal rules for this cell and side.
        dameNuevaDireccion(info, bandoJugador);
        // Directions around the cell already counted as occupied for this side. They become the
        // slots the extra units are spread over, and each slot is used up once a unit takes it.
        List<string> positions = dameDireccionesOcupadas(coordenadasHex, bandoJugador);
        // When there are fewer slots than extra units, the opposite of each occupied direction is
        // added first. Example: with only NE occupied and two extras, SW is added, giving NE and
        // SW, which is enough.
        if (positions.Count < numPiezas)
        {
            // The checks run in this order and each tests the list as it stands. A direction added
            // earlier therefore counts as present for the later checks, and no opposite is added
            // twice.
            if (positions.Contains("NW") && !positions.Contains("SE"))
                positions.Add("SE");
            if (positions.Contains("NE") && !positions.Contains("SW"))
                positions.Add("SW");
            if (positions.Contains("E") && !positions.Contains("W"))
                positions.Add("W");
            if (positions.Contains("SE") && !positions.Contains("NW"))
                positions.Add("NW");
            if (positions.Contains("SW") && !positions.Contains("NE"))
                positions.Add("NE");
            if (positions.Contains("W") && !positions.Contains("E"))
                positions.Add("E");

            // If the opposites still fall short, the remainder is drawn at random from the six
            // directions, each at most once within this draw, until the list holds numPiezas
            // entries.
            if (positions.Count < numPiezas)
            {
                List<string> leftPositions = new List<string>();
                if (!leftPositions.Contains("NW"))
                    leftPositions.Add("NW");
                if (!leftPositions.Contains("NE"))
                    leftPositions.Add("NE");
                if (!leftPositions.Contains("E"))
                    leftPositions.Add("E");
                if (!leftPositions.Contains("SE"))
                    leftPositions.Add("SE");
                if (!leftPositions.Contains("SW"))
                    leftPositions.Add("SW");
                if (!leftPositions.Contains("W"))
                    leftPositions.Add("W");
                // Each pass adds one entry and removes it from the pool. Example: two slots and
                // four extras take two draws.
                while (positions.Count < numPiezas)
                {
                    string pos = leftPositions[Random.Range(0, leftPositions.Count)];
                    positions.Add(pos);
                    leftPositions.Remove(pos);
                }
            }
        }

        // At this point positions holds at least numPiezas entries. Each iteration removes the
        // entry it uses, so every extra unit gets its own slot.
        for (int i = 0; i < numPiezas; i++)
        {
            // Slots are taken in random order, so when there are more slots than extras, which
            // directions get units varies from call to call.
            int rnd = Random.Range(0, positions.Count);
            string pos = positions[rnd];
            Vector3 place = Vector3.zero;
            // Each extra unit stands a quarter of the way from the cell center toward the center
            // of the neighbour in its direction, which puts it near that side of its own cell.
            Vector3 hexCenter = grid.CellToWorld(coordenadasHex);
            switch (pos)
            {
                // Neighbour offsets depend on row parity. On even y rows NW is (-1,1) and NE is
                // (0,1); on odd rows NW is (0,1) and NE is (1,1). SE and SW mirror these with a y
                // of -1, and E and W are (1,0) and (-1,0) on every row.
                case "NW":
                    //Hexágono vertical
                    if (coordenadasHex.y % 2 == 0)
                    {
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + new Vector3Int(-1, 1, 0)), 0.25f);
                    }
                    else
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + Vector3Int.up), 0.25f);
                    break;
                case "NE":
                    //Hexágono vertical
                    if (coordenadasHex.y % 2 == 0)
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + Vector3Int.up), 0.25f);
                    else
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + new Vector3Int(1, 1, 0)), 0.25f);
                    break;
                case "E":
                    place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + Vector3Int.right), 0.25f);
                    break;
                case "SE":
                    //Hexágono vertical
                    if (coordenadasHex.y % 2 == 0)
                    {
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + Vector3Int.down), 0.25f);
                    }
                    else
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + new Vector3Int(1, -1, 0)), 0.25f);
                    break;
                case "SW":
                    //Hexágono vertical
                    if (coordenadasHex.y % 2 == 0)
                    {
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + new Vector3Int(-1, -1, 0)), 0.25f);
                    }
                    else
                        place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + Vector3Int.down), 0.25f);
                    break;
                case "W":
                    place = Vector3.Lerp(hexCenter, grid.CellToWorld(coordenadasHex + Vector3Int.left), 0.25f);
                    break;
            }
            // Remove deletes only the first matching entry, so exactly one slot is consumed per
            // unit.
            positions.Remove(pos);
            if (Random.Range(0, 2) == 0)
            {
                switch (colorJugador)
                {
                    case 0:
                        info = Instantiate(Resources.Load("Unidades/MorenoRojo"), place, Quaternion.identity) as GameObject;
                        break;
                    case 1:
                        info = Instantiate(Resources.Load("Unidades/MorenoNaranja"), place, Quaternion.identity) as GameObject;
                        break;
                    case 2:
                        info = Instantiate(Resources.Load("Unidades/MorenoAmarillo"), place, Quaternion.identity) as GameObject;
                        break;
                    case 3:
                        info = Instantiate(Resources.Load("Unidades/MorenoTurquesa"), place, Quaternion.identity) as GameObject;
                        break;
                    case 4:
                        info = Instantiate(Resources.Load("Unidades/MorenoAzul"), place, Quaternion.identity) as GameObject;
                        break;
                    case 5:
                        info = Instantiate(Resources.Load("Unidades/MorenoVioleta"), place, Quaternion.identity) as GameObject;
                        break;
                }
            }
            else
            {
                switch (colorJugador)
                {
                    case 0:
                        info = Instantiate(Resources.Load("Unidades/RubioRojo"), place, Quaternion.identity) as GameObject;
                        break;
                    case 1:
                        info = Instantiate(Resources.Load("Unidades/RubioNaranja"), place, Quaternion.identity) as GameObject;
                        break;
                    case 2:
                        info = Instantiate(Resources.Load("Unidades/RubioAmarillo"), place, Quaternion.identity) as GameObject;
                        break;
                    case 3:
                        info = Instantiate(Resources.Load("Unidades/RubioTurquesa"), place, Quaternion.identity) as GameObject;
                        break;
                    case 4:
                        info = Instantiate(Resources.Load("Unidades/RubioAzul"), place, Quaternion.identity) as GameObject;
                        break;
                    case 5:
                        info = Instantiate(Resources.Load("Unidades/RubioVioleta"), place, Quaternion.identity) as GameObject;
                        break;
                }
            }
            //Información
            info.GetComponent<Unidad>().mapa = this;
            info.GetComponent<Unidad>().bando = bandoJugador;
            // Passing the slot as the desired direction makes the unit head that way when
            // dameNuevaDireccion finds it among the occupied directions of the cell it stands in.
            // When no direction is occupied, the desired one is ignored.
            dameNuevaDireccion(info, bandoJugador, pos);
        }

        //Añadir menhir según el color del jugador
        GameObject obj = null;
        // One menhir is placed half a unit above the cell center, chosen between two prefabs of
        // the player's color by a fair coin. Colors outside 0 to 5 place none.
        switch (colorJugador)
        {
            case 0:
                if (Random.Range(0, 2) == 0)
                    obj = Instantiate(Resources.Load("Menhires/MenhirRojo"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0) , Quaternion.identity) as GameObject;
                else
                    obj = Instantiate(Resources.Load("Menhires/Menhir2Rojo"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                break;
            case 1:
                if (Random.Range(0, 2) == 0)
                    obj = Instantiate(Resources.Load("Menhires/MenhirNaranja"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                else
                    obj = Instantiate(Resources.Load("Menhires/Menhir2Naranja"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                break;
            case 2:
                if (Random.Range(0, 2) == 0)
                    obj = Instantiate(Resources.Load("Menhires/MenhirAmarillo"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                else
                    obj = Instantiate(Resources.Load("Menhires/Menhir2Amarillo"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                break;
            case 3:
                if (Random.Range(0, 2) == 0)
                    obj = Instantiate(Resources.Load("Menhires/MenhirTurquesa"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                else
                    obj = Instantiate(Resources.Load("Menhires/Menhir2Turquesa"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                break;
            case 4:
                if (Random.Range(0, 2) == 0)
                    obj = Instantiate(Resources.Load("Menhires/MenhirAzul"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                else
                    obj = Instantiate(Resources.Load("Menhires/Menhir2Azul"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                break;
            case 5:
                if (Random.Range(0, 2) == 0)
                    obj = Instantiate(Resources.Load("Menhires/MenhirVioleta"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                else
                    obj = Instantiate(Resources.Load("Menhires/Menhir2Violeta"), grid.CellToWorld(coordenadasHex) + new Vector3(0, 0.5f, 0), Quaternion.identity) as GameObject;
                break;
        }
    }

    //Método que decide la dirección a la que se dirige la pieza recién creada
    public override void dameNuevaDireccion(GameObject o, int bando, string direccionDeseada = "")
    {
        // Sets u.direccion, u.destino and an animator trigger, then the speed. If no direction
        // around the unit's cell is occupied, the unit steers toward the nearest dameCaminos cell
        // when its cell is in bolsas, and otherwise circles clockwise inside its own cell. If some
        // direction is occupied, it moves to the full center of one of those neighbours,
        // preferring direccionDeseada and not turning straight back.
        Vector3Int coords = grid.WorldToCell(o.transform.position);
        List<string> positions = dameDireccionesOcupadas(coords, bando);
        Unidad u = o.GetComponent<Unidad>();
        // Becomes true only when the unit had no recognised heading and one was drawn at random.
        bool reset = false;
        if (positions.Count == 0)
        {
            // Cells in bolsas steer toward the nearest path cell of this side. Every other cell
            // with no occupied direction just patrols within itself.
            if (bolsas.Contains(coords))
            {
                // Vector3Int.back, (0,0,-1), stays as the target if dameCaminos returns no cells.
                // Distances are straight-line Vector3Int.Distance on cell coordinates, not hex
                // step counts, and 999 is only the starting bound.
                Vector3Int neigh = Vector3Int.back;
                float distance = 999f;
                List<Vector3Int> caminos = dameCaminos(bando);
                // Strict less-than keeps the first of several equally near cells. Example: from
                // (4,3,0), the cells (6,3,0) and (4,5,0) are both at distance 2, so whichever is
                // listed first is kept.
                foreach (Vector3Int c in caminos)
                {
                    if (Vector3Int.Distance(c, coords) < distance)
                    {
                        distance = Vector3Int.Distance(c, coords);
                        neigh = c;
                }
            }

            // Only neighbours with a dameCoste above zero are candidates, and the one nearest the
            // chosen path cell wins. The winning index is then read as NW, NE, E, SE, SW, W for 0
            // to 5, so that order matches the array from dameCoordAdyacentes.
            Vector3Int[] neighbours = dameCoordAdyacentes(coords);
            distance = 999f;
            int best = -1;
            for (int i = 0; i < 6; i++)
                {
                    if (dameCoste(neighbours[i]) > 0)
                        if (Vector3Int.Distance(neighbours[i], neigh) < distance)
                        {
                            distance = Vector3Int.Distance(neighbours[i], neigh);
                            best = i;
                    }
                }
                // Unlike the patrol case, the destination is the neighbour's full cell center, so
                // the unit leaves its cell.
                u.destino = grid.CellToWorld(neighbours[best]);
                // Turns the winning index into the heading name, which is also the animator
                // trigger that follows.
                switch (best)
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
            else
            {
                // Patrol: the heading turns one step clockwise, NW to NE and on through W back to
                // NW. The destination is 40 percent of the way toward that neighbour, which keeps
                // the unit inside its cell.
                Vector3 hexCenter = grid.CellToWorld(coords);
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
                    // An empty or unrecognised heading gets one of the six at random and marks
                    // reset.
                    default:
                        string[] posiciones = { "NW", "NE", "E", "SE", "SW", "W" };
                        u.direccion = posiciones[Random.Range(0, posiciones.Length)];
                        reset = true;
                        break;
                }
                // Uses the same parity offsets as colocaUnidades, but at 0.4 instead of 0.25, so
                // patrol targets lie a little further out than the spots where extra units spawn.
                switch (u.direccion)
                {
                    case "NW":
                        //Hexágono vertical
                        if (coords.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + new Vector3Int(-1, 1, 0)), 0.4f);
                        }
                        else
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + Vector3Int.up), 0.4f);
                        break;
                    case "NE":
                        //Hexágono vertical
                        if (coords.y % 2 == 0)
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + Vector3Int.up), 0.4f);
                        else
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + new Vector3Int(1, 1, 0)), 0.4f);
                        break;
                    case "E":
                        u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + Vector3Int.right), 0.4f);
                        break;
                    case "SE":
                        //Hexágono vertical
                        if (coords.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + Vector3Int.down), 0.4f);
                        }
                        else
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + new Vector3Int(1, -1, 0)), 0.4f);
                        break;
                    case "SW":
                        //Hexágono vertical
                        if (coords.y % 2 == 0)
                        {
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + new Vector3Int(-1, -1, 0)), 0.4f);
                        }
                        else
                            u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + Vector3Int.down), 0.4f);
                        break;
                    case "W":
                        u.destino = Vector3.Lerp(hexCenter, grid.CellToWorld(coords + Vector3Int.left), 0.4f);
                        break;
                }
                if (!reset)
                {
                    // The animator trigger sent is the direction just stored, as after a reset.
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
                else
                    u.animator.SetTrigger(u.direccion);
            }
        }
        else
        {
            //Puede ocurrir que la pieza que ha desaparecido sea la única en esta dirección
            //Sería imposible llegar a otra ficha en esa línea
            if (positions.Count > 1 && u.direccion != "" && direccionDeseada == "")
            {
                // Opposite of the current heading. It is removed from the choices only when
                // another occupied direction remains and no desired direction was given. Example:
                // heading E with W and NE occupied leaves only NE.
                string noPos = "";
                switch (u.direccion)
                {
                    case "NW":
                        noPos = "SE";
                        break;
                    case "NE":
                        noPos = "SW";
                        break;
                    case "E":
                        noPos = "W";
                        break;
                    case "SE":
                        noPos = "NW";
                        break;
                    case "SW":
                        noPos = "NE";
                        break;
                    case "W":
                        noPos = "E";
                        break;
                }
                positions.Remove(noPos);
            }

            // A desired direction is used only if it is among the occupied ones. Otherwise one is
            // drawn at random, and the list is never empty here because the removal above needs at
            // least two entries.
            if (direccionDeseada != "" && positions.Contains(direccionDeseada))
                u.direccion = direccionDeseada;
            else
                u.direccion = positions[Random.Range(0, positions.Count)];
            // A full step: the destination is the neighbour's cell center, found with the same
            // row-parity offsets.
            switch (u.direccion)
            {
                case "NW":
                    //Hexágono vertical
                    if (coords.y % 2 == 0)
                        u.destino = grid.CellToWorld(coords + new Vector3Int(-1, 1, 0));
                    else
                        u.destino = grid.CellToWorld(coords + Vector3Int.up);
                    break;
                case "NE":
                    //Hexágono vertical
                    if (coords.y % 2 == 0)
                        u.destino = grid.CellToWorld(coords + Vector3Int.up);
                    else
                        u.destino = grid.CellToWorld(coords + new Vector3Int(1, 1, 0));
                    break;
                case "E":
                    u.destino = grid.CellToWorld(coords + Vector3Int.right);
                    break;
                case "SE":
                    //Hexágono vertical
                    if (coords.y % 2 == 0)
                        u.destino = grid.CellToWorld(coords + Vector3Int.down);
                    else
                        u.destino = grid.CellToWorld(coords + new Vector3Int(1, -1, 0));
                    break;
                case "SW":
                    //Hexágono vertical
                    if (coords.y % 2 == 0)
                        u.destino = grid.CellToWorld(coords + new Vector3Int(-1, -1, 0));
                    else
                        u.destino = grid.CellToWorld(coords + Vector3Int.down);
                    break;
                case "W":
                    u.destino = grid.CellToWorld(coords + Vector3Int.left);
                    break;
            }
            u.animator.SetTrigger(u.direccion);
        }
        // Every path through this method ends by setting the speed to 0.25.
        u.velocidad = 0.25f;
    }

    /// <summary>
    /// Configures a two-biome rectangular map, stores it in the inherited mapa and generates it;
    /// Dibuja must run afterwards to paint it. Dibuja matches the biome names HIELO and DESHIELO by
    /// string, so renaming either here leaves its cells to the unknown-biome log.
    /// </summary>
    public override void Genera(int numJugadores, int seed = 0)
    {
        List<SettingsBiome> settingsBiomes = new List<SettingsBiome>();
        List<SettingsLandform> settingsLandforms;

        // The tile budget grows by 50 per player and is split one fifth to HIELO and four fifths
        // to DESHIELO. Example: two players give 150, so HIELO is given 30 and DESHIELO 120.
        int minimumTileCount = 50 + numJugadores * 50;
        // Added to both biome sizes; at 0 it changes nothing.
        int pExtra = 0;

        settingsLandforms = new List<SettingsLandform>();
        settingsLandforms.Add(new SettingsLandform(typeof(LandformMountains), 7, 0, 5));
        settingsLandforms.Add(new SettingsLandform(typeof(LandformForest), 8, 0, 10));
        settingsLandforms.Add(new SettingsLandform(typeof(LandformPlain)));

        settingsBiomes.Add(new SettingsBiome(System.Guid.NewGuid().ToString(), "HIELO", minimumTileCount / 5 + pExtra, settingsLandforms));

        // A new list is built for the second biome instead of appending to the first, so HIELO
        // keeps only mountains, forest and plain.
        settingsLandforms = new List<SettingsLandform>();
        settingsLandforms.Add(new SettingsLandform(typeof(LandformMountains), 7, 0, 5));
        settingsLandforms.Add(new SettingsLandform(typeof(LandformForest), 8, 0, 10));
        settingsLandforms.Add(new SettingsLandform(typeof(LandformPlain)));
        // Oasis and salt appear only in DESHIELO, and their third argument comes from integer
        // division. With 150 tiles that is 150/75 = 2 and 150/100 = 1; with one player, 100 tiles
        // give 1 and 1.
        settingsLandforms.Add(new SettingsLandform(typeof(LandformOasis), 0, minimumTileCount / 75, 15));
        settingsLandforms.Add(new SettingsLandform(typeof(LandformSalt), 0, minimumTileCount / 100, 20));

        settingsBiomes.Add(new SettingsBiome(System.Guid.NewGuid().ToString(), "DESHIELO", minimumTileCount * 4 / 5 + pExtra, settingsLandforms));

        // The third argument fills the same slot that GeneraFromSave fills from
        // serializableMapSettings.worldLimitSize. The seed defaults to 0 when the caller passes
        // none.
        SettingsMap settingsMap = new SettingsMap(seed, typeof(MapRectangular), 2, settingsBiomes);
        // The map object is created by reflection from the Shape type in the settings, so that
        // type needs a constructor taking a SettingsMap.
        mapa = (Map)System.Activator.CreateInstance(settingsMap.Shape, settingsMap);
        mapa.Generate();
    }

    /// <summary>
    /// Rebuilds the map from SavedGame.current.mapSettings rather than fresh settings. It keeps the
    /// saved seed, shape, world limit size, biome uuids, names and tile counts, and each landform's
    /// type and three numbers.
    /// </summary>
    public override void GeneraFromSave()
    {
        List<SettingsBiome> settingsBiomes = new List<SettingsBiome>();
        List<SettingsLandform> settingsLandforms;

        SerializableMapSettings serializableMapSettings = SavedGame.current.mapSettings;

        foreach (SerializableBiome sb in serializableMapSettings.SerializableBiomes)
        {
            settingsLandforms = new List<SettingsLandform>();
            // Each landform is stored as a tuple of a type name and three integers, passed to
            // SettingsLandform in the same order Genera uses.
            foreach ((string, int, int, int) t in sb.SerializableLandForms)
            {
                // System.Type.GetType returns null when it cannot resolve a name, so the saved
                // names have to be ones it can find.
                settingsLandforms.Add(new SettingsLandform(System.Type.GetType(t.Item1), t.Item2, t.Item3, t.Item4));
            }
            settingsBiomes.Add(new SettingsBiome(sb.uuid, sb.name, sb.minimumTileCount, settingsLandforms));
        }

        // The shape is resolved by name the same way, then instantiated by reflection exactly as
        // in Genera.
        SettingsMap settingsMap = new SettingsMap(serializableMapSettings.seed, System.Type.GetType(serializableMapSettings.shape), serializableMapSettings.worldLimitSize, settingsBiomes);
        mapa = (Map)System.Activator.CreateInstance(settingsMap.Shape, settingsMap);
        mapa.Generate();
    }

    /// <summary>
    /// Paints every generated tile onto tilemapTierra and records its infoHex value, then turns
    /// some hill cells into caves and checks how the cells group. Each rejection path calls Inicia
    /// and returns at once, so no cave, grouping or camera work runs on the rejected map. On
    /// success it fits the camera to the highest painted cell.
    /// </summary>
    public override void Dibuja(int numJugadores)
    {
        Vector3Int coords;
        // Cave candidates: cells that fall through to the plain case in either biome and border
        // mountains.
        List<Hexamap.Tile> cuevas = new List<Hexamap.Tile>();
        // Highest world y among painted cells, starting at 0, later used to fit the camera.
        float max = 0f;
        foreach (Hexamap.Tile t in mapa.Tiles)
        {
            // Converts Hexamap coordinates to tilemap cells. Hexamap X becomes the tilemap row,
            // and Y becomes the column, shifted left by one on odd X rows. For example, Hexamap
            // (3,5) becomes cell (4,3,0) and (2,5) becomes (5,2,0). The cave placement below
            // repeats the same conversion, so both must change together.
            coords = new Vector3Int((t.Coords.X % 2 == 0) ? t.Coords.Y : t.Coords.Y - 1, t.Coords.X, 0);
            // The landform is recognised by its full type name, so these comparisons must match
            // the Hexamap class names exactly. Cells of the __WORLDLIMITS__ biome get no tile and
            // no infoHex entry, and an unknown biome is only logged.
            string info = t.Landform.GetType().ToString();
            //"Hexamap.LandformMountains" - "Hexamap.LandformForest" - "Hexamap.LandformPlain" - "Hexamap.LandformSalt" - "Hexamap.LandformOasis"
            if (t.Biome.Name.Equals("__WORLDLIMITS__"))
            {
            }
            else if (t.Biome.Name.Equals("HIELO"))
            {
                Vector3 pos = grid.CellToWorld(coords);
                if (pos.y > max)
                    max = pos.y;
                if (info.Equals("Hexamap.LandformMountains"))
                {
                    switch (mapa.RandomObject.Next(0, 4))
                    {
                        case 0:
                            tilemapTierra.SetTile(coords, hexMountainSnow00);
                            break;
                        case 1:
                            tilemapTierra.SetTile(coords, hexMountainSnow01);
                            break;
                        case 2:
                            tilemapTierra.SetTile(coords, hexMountainSnow02);
                            break;
                        case 3:
                            tilemapTierra.SetTile(coords, hexMountainSnow03);
                            break;
                    }
                    // infoHex values used: (0,0,0) for mountains and salt ponds, (2,1,0) for
                    // forest and hills, (1,1,0) for plains and (1,2,0) for the henge. esOcupable
                    // requires x to be nonzero and no greater than the points it is given, and z
                    // to be 0, so an x of 0 can never be occupied.
                    infoHex.Add(coords, new Vector3Int(0, 0, 0));
                }
                else if (info.Equals("Hexamap.LandformForest"))
                {
                    switch (mapa.RandomObject.Next(0, 4))
                    {
                        case 0:
                            tilemapTierra.SetTile(coords, hexForestPineSnowCovered00);
                            break;
                        case 1:
                            tilemapTierra.SetTile(coords, hexForestPineSnowCovered01);
                            break;
                        case 2:
                            tilemapTierra.SetTile(coords, hexForestPineSnowCovered02);
                            break;
                        case 3:
                            tilemapTierra.SetTile(coords, hexForestPineSnowCovered03);
                            break;
                    }
                    infoHex.Add(coords, new Vector3Int(2, 1, 0));
                }
                else
                {
                    // A plain next to mountains is painted as snowy hills, gets the same infoHex
                    // value as forest, and becomes a cave candidate.
                    if (esTransicionLandform(t, "Hexamap.LandformMountains"))
                    {
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0:
                                tilemapTierra.SetTile(coords, hexHillsColdSnowCovered00);
                                break;
                            case 1:
                                tilemapTierra.SetTile(coords, hexHillsColdSnowCovered01);
                                break;
                            case 2:
                                tilemapTierra.SetTile(coords, hexHillsColdSnowCovered02);
                                break;
                            case 3:
                                tilemapTierra.SetTile(coords, hexHillsColdSnowCovered03);
                                break;
                        }
                        infoHex.Add(coords, new Vector3Int(2, 1, 0));
                        cuevas.Add(t);
                    }
                    else
                    {
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0:
                                tilemapTierra.SetTile(coords, hexPlainsColdSnowCovered00);
                                break;
                            case 1:
                                tilemapTierra.SetTile(coords, hexPlainsColdSnowCovered01);
                                break;
                            case 2:
                                tilemapTierra.SetTile(coords, hexPlainsColdSnowCovered02);
                                break;
                            case 3:
                                tilemapTierra.SetTile(coords, hexPlainsColdSnowCovered03);
                                break;
                        }
                        infoHex.Add(coords, new Vector3Int(1, 1, 0));
                    }
                }
            }
            else if (t.Biome.Name.Equals("DESHIELO"))
            {
                Vector3 pos = grid.CellToWorld(coords);
                if (pos.y > max)
                    max = pos.y;
                if (info.Equals("Hexamap.LandformMountains"))
                {
                    switch (mapa.RandomObject.Next(0, 4))
                    {
                        case 0:
                            tilemapTierra.SetTile(coords, hexMountain00);
                            break;
                        case 1:
                            tilemapTierra.SetTile(coords, hexMountain01);
                            break;
                        case 2:
                            tilemapTierra.SetTile(coords, hexMountain02);
                            break;
                        case 3:
                            tilemapTierra.SetTile(coords, hexMountain03);
                            break;
                    }
                    infoHex.Add(coords, new Vector3Int(0, 0, 0));
                }
                else if (info.Equals("Hexamap.LandformForest"))
                {
                    // DESHIELO cells bordering HIELO get transition art; the infoHex value does
                    // not depend on it.
                    if (esTransicionBioma(t, "HIELO"))
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0:
                                tilemapTierra.SetTile(coords, hexForestPineSnowTransition00);
                                break;
                            case 1:
                                tilemapTierra.SetTile(coords, hexForestPineSnowTransition01);
                                break;
                            case 2:
                                tilemapTierra.SetTile(coords, hexForestPineSnowTransition02);
                                break;
                            case 3:
                                tilemapTierra.SetTile(coords, hexForestPineSnowTransition03);
                                break;
                        }
                    else
                    {
                        switch (mapa.RandomObject.Next(0, 4))
                        {
                            case 0:
                                tilemapTierra.SetTile(coords, hexForestPine00);
                                break;
                            case 1:
                                tilemapTierra.SetTile(coords, hexForestPine01);
                                break;
                            case 2:
                                tilemapTierra.SetTile(coords, hexForestPine02);
                                break;
                            case 3:
                                tilemapTierra.SetTile(coords, hexForestPine03);
                                break;
                        }
                    }
                    infoHex.Add(coords, new Vector3Int(2, 1, 0));
                }
                else if (info.Equals("Hexamap.LandformOasis"))
                {
                    // Every oasis cell becomes a henge, with no random variant.
                    tilemapTierra.SetTile(coords, hexColdHenge00);
                    infoHex.Add(coords, new Vector3Int(1, 2, 0));
                }
                else if (info.Equals("Hexamap.LandformSalt"))
                {
                    // Salt cells become ponds with an x of 0, so, like mountains, they can never
                    // be occupied.
                    if (esTransicionBioma(t, "HIELO"))
                        tilemapTierra.SetTile(coords, hexPlainsColdSnowTransitionPond00);
                    else
                        tilemapTierra.SetTile(coords, hexPlainsColdPond00);
                    infoHex.Add(coords, new Vector3Int(0, 0, 0));
                }
                else
                {
                    // Same hill and cave-candidate rule as in HIELO, with snow-transition art only
                    // on the HIELO border.
                    if (esTransicionLandform(t, "Hexamap.LandformMountains"))
                    {
                        if (esTransicionBioma(t, "HIELO"))
                            switch (mapa.RandomObject.Next(0, 4))
                            {
                                case 0:
                                    tilemapTierra.SetTile(coords, hexHillsColdSnowTransition00);
                                    break;
                                case 1:
                                    tilemapTierra.SetTile(coords, hexHillsColdSnowTransition01);
                                    break;
                                case 2:
                                    tilemapTierra.SetTile(coords, hexHillsColdSnowTransition02);
                                    break;
                                case 3:
                                    tilemapTierra.SetTile(coords, hexHillsColdSnowTransition03);
                                    break;
                            }
                        else
                        {
                            switch (mapa.RandomObject.Next(0, 4))
                            {
                                case 0:
                                    tilemapTierra.SetTile(coords, hexHillsCold00);
                                    break;
                                case 1:
                                    tilemapTierra.SetTile(coords, hexHillsCold01);
                                    break;
                                case 2:
                                    tilemapTierra.SetTile(coords, hexHillsCold02);
                                    break;
                                case 3:
                                    tilemapTierra.SetTile(coords, hexHillsCold03);
                                    break;
                            }
                        }
                        infoHex.Add(coords, new Vector3Int(2, 1, 0));
                        cuevas.Add(t);
                    }
                    else
                    {
                        if (esTransicionBioma(t, "HIELO"))
                            switch (mapa.RandomObject.Next(0, 4))
                            {
                                case 0:
                                    tilemapTierra.SetTile(coords, hexPlainsColdSnowTransition00);
                                    break;
                                case 1:
                                    tilemapTierra.SetTile(coords, hexPlainsColdSnowTransition01);
                                    break;
                                case 2:
                                    tilemapTierra.SetTile(coords, hexPlainsColdSnowTransition02);
                                    break;
                                case 3:
                                    tilemapTierra.SetTile(coords, hexPlainsColdSnowTransition03);
                                    break;
                            }
                        else
                        {
                            switch (mapa.RandomObject.Next(0, 4))
                            {
                                case 0:
                                    tilemapTierra.SetTile(coords, hexPlainsCold00);
                                    break;
                                case 1:
                                    tilemapTierra.SetTile(coords, hexPlainsCold01);
                                    break;
                                case 2:
                                    tilemapTierra.SetTile(coords, hexPlainsCold02);
                                    break;
                                case 3:
                                    tilemapTierra.SetTile(coords, hexPlainsCold03);
                                    break;
                            }
                        }
                        infoHex.Add(coords, new Vector3Int(1, 1, 0));
                    }
                }
            }
            else
                Debug.Log("ERROR bioma: " + t.Biome.Name);
            
        }

        // At least numJugadores plus one candidates are needed, otherwise the map is rejected. At
        // most two caves per player are made. Example with three players: 3 candidates restart, 5
        // give 5 caves and 10 give 6.
        if (cuevas.Count > numJugadores)
        {
            int cuevasIniciales = (cuevas.Count > numJugadores*2) ? numJugadores*2 : cuevas.Count;
            while (cuevasIniciales > 0)
            {
                int rnd = mapa.RandomObject.Next(0, cuevas.Count);
                coords = new Vector3Int((cuevas[rnd].Coords.X % 2 == 0) ? cuevas[rnd].Coords.Y : cuevas[rnd].Coords.Y - 1, cuevas[rnd].Coords.X, 0);
                // The cave variant follows the hill tile already painted, identified by a
                // substring of its asset name. Snow-covered hills get the snow-covered cave,
                // transition hills the transition cave, and any other hill the plain cold cave.
                if (tilemapTierra.GetTile(coords).name.Contains("hexHillsColdSnowCovered"))
                    tilemapTierra.SetTile(coords, hexHillsColdSnowCoveredCave);
                else if (tilemapTierra.GetTile(coords).name.Contains("hexHillsColdSnowTransition"))
                    tilemapTierra.SetTile(coords, hexHillsColdSnowTransitionCave);
                else
                    tilemapTierra.SetTile(coords, hexHillsColdCave);
                // Each cave gets 3 from ponPuntos. A return of -1 is only logged, and the cave
                // stays.
                if (ponPuntos(coords, 3) == -1)
                    Debug.Log("ERROR PONIENDO PUNTOS CUEVAS");
                // The picked candidate is dropped so no cell becomes a cave twice.
                cuevas.RemoveAt(rnd);
                cuevasIniciales--;
            }
        }
        else
        {
            // Too few candidates: log, call Inicia, and return so nothing below runs on the
            // rejected map.
            Debug.Log("FALTAN CUEVAS, REINICIANDO CREACION DE MAPA");
            Inicia(numJugadores);
            return;
        }

        // buscaIslas groups the cells into separate lists; a single group needs no action.
        List<List<Vector3Int>> islas = buscaIslas();

        if (islas.Count > 1)
        {
            // With exactly two groups, the smaller is filled with mountains only if it is tiny.
            // Three or more groups always restart.
            if (islas.Count < 3)
            {
                //Puede haber islas que no sean importantes sobre todo si montañas ha separado el mapa en muchas partes
                //Si hay menos se rellena parte del mapa con montañas si se puede
                int main = -1;
                // Strict greater-than keeps the first of equally large groups as the main one.
                int mainSize = -1;
                for (int i = 0; i < islas.Count; i++)
                {
                    if (islas[i].Count > mainSize)
                    {
                        main = i;
                        mainSize = islas[i].Count;
                    }
                }
                int sum = 0;
                for (int i = 0; i < islas.Count; i++)
                {
                    if (i != main)
                        sum += islas[i].Count;
                }
                Debug.Log("Hay " + sum + " hexagonos aislados");
                // Example with two players: a main group of 140 and a stray group of 3 give a sum
                // of 3, below 4, so those 3 cells are filled. A stray group of 4 or more restarts.
                if (sum < numJugadores * 2)
                {
                    Debug.Log("Rellenando hexagonos aislados con montañas");
                    for (int i = 0; i < islas.Count; i++)
                    {
                        if (i != main)
                        {
                            for (int j = 0; j < islas[i].Count; j++)
                            {
                                Vector3Int place = islas[i][j];
                                // Draws 0 to 7 paint one of the four snowy mountains with equal
                                // odds. Draws 8 and 9 match no case and leave the sprite as it
                                // was.
                                switch (mapa.RandomObject.Next(0, 10))
                                {
                                    case 0:
                                    case 1:
                                        tilemapTierra.SetTile(place, hexMountainSnow00);
                                        break;
                                    case 2:
                                    case 3:
                                        tilemapTierra.SetTile(place, hexMountainSnow01);
                                        break;
                                    case 4:
                                    case 5:
                                        tilemapTierra.SetTile(place, hexMountainSnow02);
                                        break;
                                    case 6:
                                    case 7:
                                        tilemapTierra.SetTile(place, hexMountainSnow03);
                                        break;
                                }
                                // The indexer overwrites the entry written during painting, and
                                // (0,0,0) makes the cell unoccupiable whatever sprite it shows.
                                infoHex[place] = new Vector3Int(0, 0, 0);
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("REINICIANDO CREACION DE MAPA");
                    Inicia(numJugadores);
                    return;
                }
            }
            else
            {
                Debug.Log("REINICIANDO CREACION DE MAPA");
                Inicia(numJugadores);
                return;
            }
        }

        //Ajustamos la cámara a lo más alto de las piezas
        float offset = grid.cellSize.x/2;

        // The camera's upper limit is the highest painted cell plus half a cell width, and the
        // lower value passed is minus a quarter cell width. Example: cells 1 wide and a top cell
        // at y 12 give Inicia(-0.25, 12.5).
        max += offset;

        Camera.main.GetComponent<Camara>().Inicia(-offset/2, max);
    }

    //Método para saber si el hexágono seleccionado es una posición disponible
    public override bool esOcupable(Vector3Int coord, int turno, int puntosCoste, int bando)
    {
        // Decides whether side bando may put a piece on coord this turn. The cell needs an infoHex
        // entry with z of 0 and a nonzero x no greater than puntosCoste. On turn 0 it must also
        // show a cave tile; on later turns at least one of its six neighbours must belong to bando
        // according to dameBando. Example: x 2 with puntosCoste 1 fails, while x 1 with 1 passes
        // the cost test.
        if (infoHex.ContainsKey(coord))
        {
            //Si es válido
            if (infoHex[coord].z == 0 && infoHex[coord].x != 0 && infoHex[coord].x <= puntosCoste)
            {
                //PRECOLOCACION
                if (turno == 0)
                {
                    //Si es cueva
                    if (tilemapTierra.GetTile(coord).name.Contains("Cave"))
                        return true;
                    return false;
                }
                else
                {
                    // Neighbour offsets come from the _PAR set on even y rows and the _IMPAR set
                    // on odd ones, matching the parity rule used elsewhere in this class. A
                    // negative odd y gives a remainder of -1 and so also takes the odd branch.
                    if (coord.y % 2 == 0) {
                        if (((dameBando(coord + NW_PAR) == bando || dameBando(coord + NE_PAR) == bando || dameBando(coord + E_PAR) == bando || dameBando(coord + SE_PAR) == bando || dameBando(coord + SW_PAR) == bando)
                            || dameBando(coord + W_PAR) == bando))
                            return true;
                    }
                    else
                    {
                        if (((dameBando(coord + NW_IMPAR) == bando || dameBando(coord + NE_IMPAR) == bando || dameBando(coord + E_IMPAR) == bando || dameBando(coord + SE_IMPAR) == bando || dameBando(coord + SW_IMPAR) == bando)
                            || dameBando(coord + W_IMPAR) == bando))
                            return true;
                    }
                }
            }
            // Reached when the cost test fails or no neighbour belongs to bando.
            return false;
        }
        else
        {
            // Cells without an entry, such as world-limit cells, are logged and refused.
            Debug.Log("ERROR esOcupable");
            return false;
        }
    }
    #endregion
}
