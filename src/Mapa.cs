/*
 * Keeps a table that maps each offset-row hex cell to a cost, a point value and an owning side (0
 * for none), and answers placement, enclosure and AI questions from it. Subclasses fill the table
 * and draw it through Genera or GeneraFromSave and then Dibuja. Inicia and IniciaFromSave call
 * these in that order, with the land tilemap lookup between them. The legality tests check cost
 * and neighbours through the even-row and odd-row offset tables. After a placement,
 * compruebaCierreBolsa floods the free area next to the placed cell and records enclosed cells in
 * bolsas, which the path, direction and highlight queries then skip. The AI picks the candidate
 * nearest the origin, or simulates turn-by-turn growth of every side, or spreads heat from
 * valuable and contested cells and picks at random among the hottest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hexamap;
using System.Linq;
using System.Diagnostics;
using System.Collections.Concurrent;
using System;
using Debug = UnityEngine.Debug;

/// <summary>
/// Every accessor returns -1 for coordinates outside infoHex, and neighbour and enclosure tests
/// treat that -1 as off the map. In the table, side 0 means unowned and cost 0 means impassable.
/// </summary>
public abstract class Mapa : MonoBehaviour
{
    /// <summary>
    /// Inicia and IniciaFromSave search this for the land tilemap, and neither checks it first, so
    /// it must be set before either is called.
    /// </summary>
    public Grid grid;
    /// <summary>
    /// Stays unchanged if no tilemap has the exact name TilemapTierra; if several match, the last
    /// one found wins.
    /// </summary>
    protected UnityEngine.Tilemaps.Tilemap tilemapTierra;
    /// <summary>
    /// Supplies the random generator, the tile lookup by coordinates and the settings;
    /// esTransicionBioma, damecasillaIA and GetMapSettingsForSave need it set.
    /// </summary>
    protected Map mapa;

    // Direcciones hacia los hexágonos adyacentes en orden horario
    protected Vector3Int NW_PAR = new Vector3Int(-1,  1, 0);
    /// <summary>
    /// Offsets for even rows (y % 2 == 0), kept in the clockwise order NW, NE, E, SE, SW, W that
    /// dameCoordAdyacentes stores as indices 0 to 5; from (3,2), NW is (2,3) and NE is (3,3).
    /// </summary>
    protected Vector3Int NE_PAR = Vector3Int.up;
    protected Vector3Int E_PAR  = Vector3Int.right;
    protected Vector3Int SE_PAR = Vector3Int.down;
    protected Vector3Int SW_PAR = new Vector3Int(-1, -1, 0);
    protected Vector3Int W_PAR  = Vector3Int.left;

    /// <summary>
    /// Offsets for odd rows, which sit half a cell to the right of even rows; negative odd y lands
    /// here too, because -1 % 2 is -1 and only == 0 counts as even. From (3,1), NW is (3,2), NE is
    /// (4,2), SE is (4,0) and SW is (3,0).
    /// </summary>
    protected Vector3Int NW_IMPAR = Vector3Int.up;
    protected Vector3Int NE_IMPAR = new Vector3Int(1,  1, 0);
    protected Vector3Int E_IMPAR  = Vector3Int.right;
    protected Vector3Int SE_IMPAR = new Vector3Int(1, -1, 0);
    protected Vector3Int SW_IMPAR = Vector3Int.down;
    protected Vector3Int W_IMPAR  = Vector3Int.left;

    /// <summary>
    /// Markers from the current highlight; limpiaSeleccion destroys them, and without that call,
    /// markers from earlier highlights stay next to new ones.
    /// </summary>
    protected List<GameObject> selecciones = new List<GameObject>();
    // Información de cada casilla de Coordenadas + <Coste, Puntos, Bando>
    protected Dictionary<Vector3Int, Vector3Int> infoHex = new Dictionary<Vector3Int, Vector3Int>();

    //Lista de coordenadas de casillas que han sido rodeadas completamente y no pueden expandirse
    protected List<Vector3Int> bolsas = new List<Vector3Int>();

    /// <summary>
    /// Cached total of all cell points, where 0 means not yet summed; see damePuntosTotal.
    /// </summary>
    protected int puntosTotal = 0;

    // Crea el tile que sirva de selección/marca para pintar el mapa en tiempo de ejecución
    public abstract GameObject creaSeleccion(int colorJugador, Vector3Int coordenadasHex, bool esJugador = true);
    public abstract void colocaUnidades(int bandoJugador, int colorJugador, Vector3Int coordenadasHex, int turno = -1);
    public abstract void dameNuevaDireccion(GameObject o, int bando, string direccionDeseada = "");

    // Llama a los métodos que generan el mapa de información en grid y el de pintar
    public void Inicia(int numJugadores, int seed = 0)
    {
        // Starts from an empty table so cells of an earlier map do not carry over; IniciaFromSave
        // does not clear it, and neither method touches bolsas.
        infoHex.Clear();

        DateTime tiempoInicioGenerador = DateTime.Now;
        Genera(numJugadores, seed);
        double tiempoGenerador = (DateTime.Now - tiempoInicioGenerador).TotalSeconds;
        
        // The lookup runs after generation and before Dibuja, so drawing can use tilemapTierra;
        // because includeInactive is not passed, only active objects, the grid itself included,
        // are searched.
        foreach (UnityEngine.Object o in grid.GetComponentsInChildren(typeof(UnityEngine.Tilemaps.Tilemap)))
        {
            UnityEngine.Tilemaps.Tilemap tm = (UnityEngine.Tilemaps.Tilemap)o;
            if (tm.name.Equals("TilemapTierra")) tilemapTierra = tm;
        }

        Dibuja(numJugadores);
    }
    /// <summary>
    /// Rebuilds from saved data instead of a seed and keeps whatever infoHex already holds;
    /// SetBolsasFromSave restores the enclosure list separately.
    /// </summary>
    public void IniciaFromSave(int numJugadores)
    {
        GeneraFromSave();
        foreach (UnityEngine.Object o in grid.GetComponentsInChildren(typeof(UnityEngine.Tilemaps.Tilemap)))
        {
            UnityEngine.Tilemaps.Tilemap tm = (UnityEngine.Tilemaps.Tilemap)o;
            if (tm.name.Equals("TilemapTierra")) tilemapTierra = tm;
        }
        Dibuja(numJugadores);
    }

    // Genera el mapa de Información de Tiles en grid que contiene los Landforms y Biomes
    public abstract void Genera(int numJugadores, int seed = 0);
    public abstract void Dibuja(int numJugadores);
    public abstract void GeneraFromSave();

    /// <summary>
    /// Returns true at the first existing neighbour whose landform has a different runtime type,
    /// and when otroLandform is given, that type must also equal it. Neighbours missing at the map
    /// edge are skipped, so a tile with no neighbours returns false.
    /// </summary>
    protected bool esTransicionLandform(Tile t, string otroLandform = "")
    {
        // Landform types are compared by their full type name from GetType().ToString(), so a
        // value passed as otroLandform must include the namespace to match.
        string tipoLandform = t.Landform.GetType().ToString();

        bool esTransicion = false;
        foreach (CompassPoint direccion in Enum.GetValues(typeof(CompassPoint))) // Orden horario
        {
            if (t.Neighbours.ContainsKey(direccion))
            {
                string tipoLandformVecino = t.Neighbours[direccion].Landform.GetType().ToString();
                if (!tipoLandform.Equals(tipoLandformVecino) && (otroLandform == "" || otroLandform.Equals(tipoLandformVecino)))
                {
                    esTransicion = true;
                    break;
                }
            }
        }
        return esTransicion;
    }
    /// <summary>
    /// Runs the same test on biome names. When the six direct neighbours give no match, half of the
    /// calls also scan the ring at distance two, and a match there also returns true.
    /// </summary>
    protected bool esTransicionBioma(Tile t, string otroBioma = "")
    {
        string tipoBioma = t.Biome.Name;

        bool esTransicion = false;
        foreach (CompassPoint direccion in Enum.GetValues(typeof(CompassPoint))) // Orden horario
        {
            if (t.Neighbours.ContainsKey(direccion))
            {
                string tipoBiomaVecino = t.Neighbours[direccion].Biome.Name;
                if (!tipoBioma.Equals(tipoBiomaVecino) && (otroBioma == "" || otroBioma.Equals(tipoBiomaVecino)))
                {
                    esTransicion = true;
                    break;
                }
            }
        }

        // The random draw happens only when the first ring found nothing, so how far the shared
        // generator advances depends on the map's layout.
        if (!esTransicion && mapa.RandomObject.Next(0, 2) == 0) // Si no encontramos en la primera ronda, buscamos en el segundo anillo la mitad de las veces
        {
            // Taking the cells within one step away from the cells within two leaves just the ring
            // at distance two.
            var vecinosOrdenEspiral = Coords.Expand(t.Coords, 2).Except(Coords.Expand(t.Coords, 1));
            foreach (var c in vecinosOrdenEspiral)
            {
                Tile ot = mapa.GetTileFromCoords(c);
                // Null tiles are skipped. Unlike the first ring, this loop does not stop at its
                // first match.
                if (ot != null)
                {
                    string tipoBiomaVecino = ot.Biome.Name;
                    if (!tipoBioma.Equals(tipoBiomaVecino) && (otroBioma == "" || otroBioma.Equals(tipoBiomaVecino))) esTransicion = true;
                }

            }
        }


        return esTransicion;
    }

    // Métodos de acceso y modificacion de infoHex
    public int dameCoste(Vector3Int coord) { if (infoHex.ContainsKey(coord)) return infoHex[coord].x; else return -1;}
    /// <summary>
    /// Sums the points of all cells on the first call that gives a nonzero total, then returns the
    /// cached value without summing again; a map whose total is 0 is summed on every call.
    /// </summary>
    public int damePuntosTotal()
    {
        if (puntosTotal == 0)
        {
            foreach (KeyValuePair<Vector3Int, Vector3Int> kvp in infoHex) puntosTotal += kvp.Value.y;
        }
        return puntosTotal;
    }
    /// <summary>
    /// Adds up the points of cells whose side is bando; bando 0 gives the points still unowned, and
    /// a side with no cells gives 0.
    /// </summary>
    public int damePuntosBando(int bando)
    {
        int acc = 0;
        foreach (KeyValuePair<Vector3Int, Vector3Int> kvp in infoHex)
            if (kvp.Value.z == bando) acc += kvp.Value.y;
        return acc;
    }
    /// <summary>
    /// Returns the cells the side owns that are not listed in bolsas.
    /// </summary>
    public List<Vector3Int> dameCaminos(int bando)
    {
        List<Vector3Int> caminos = new List<Vector3Int>();
        foreach (KeyValuePair<Vector3Int, Vector3Int> kvp in infoHex)
            if (kvp.Value.z == bando && !bolsas.Contains(kvp.Key)) caminos.Add(kvp.Key);
        return caminos;
    }
    public int damePuntos(Vector3Int coord) { if (infoHex.ContainsKey(coord)) return infoHex[coord].y; else return -1; }
    /// <summary>
    /// Returns -1 for coordinates outside the table; neighbour checks depend on this, since -1
    /// never equals side 0 or a player side.
    /// </summary>
    public int dameBando(Vector3Int coord) { if (infoHex.ContainsKey(coord)) return infoHex[coord].z; else return -1; }
    /// <summary>
    /// Returns 0 on success; if the cell is not in the table, it logs and returns -1. Points and
    /// side are left unchanged.
    /// </summary>
    public int ponCoste(Vector3Int coord, int coste)
    {
        if (infoHex.ContainsKey(coord))
        {
            infoHex[coord] = new Vector3Int(coste, infoHex[coord].y, infoHex[coord].z);
            return 0;
        }
        else
        {
            UnityEngine.Debug.Log("ERROR ponCoste " + coord.ToString());
            return -1;
        }
    }
    /// <summary>
    /// Same contract as ponCoste, applied to the points component.
    /// </summary>
    public int ponPuntos(Vector3Int coord, int puntos)
    {
        if (infoHex.ContainsKey(coord))
        {
            infoHex[coord] = new Vector3Int(infoHex[coord].x, puntos, infoHex[coord].z);
            return 0;
        }
        else
        {
            UnityEngine.Debug.Log("ERROR ponPuntos " + coord.ToString());
            return -1;
        }
    }
    /// <summary>
    /// Only claims unowned cells. It returns 0 after setting the side, and -1 when the cell already
    /// has a side (no log) or is missing (logged), so a side can never be overwritten or reset to 0
    /// here.
    /// </summary>
    public int ponBando(Vector3Int coord, int bando)
    {
        Vector3Int info;
        if(infoHex.TryGetValue(coord, out info))
        {
            if(info.z == 0)
            {
                infoHex[coord] = new Vector3Int(info.x, info.y, bando);
                return 0;
            }
            else return -1;
        }
        else 
        {
            UnityEngine.Debug.Log("ERROR ponBando " + coord.ToString());
            return -1;
        }
    }

    /// <summary>
    /// Budget of 2 for the opening turn; the method is virtual, so a map type can change it.
    /// </summary>
    public virtual int dameCosteTurnoInicial() {return 2;}

    // Predicado que indica si una casilla es ocupable, pertenece al bando sin llevar coste, el coste final cumple las condiciones o si se expande con agregados
    public virtual bool esOcupable(Vector3Int coord, int turno, int puntosCoste, int bando)
    {
        // A cell is occupable when it is unowned, its cost is not 0 and its cost is at most
        // puntosCoste. On turn 0 it also needs more than 1 point; on later turns, one of its six
        // neighbours must already belong to bando.
        if (infoHex.ContainsKey(coord))
        {
            Vector3Int casilla = infoHex[coord];
            
            // Example: with puntosCoste 2, a free cell of cost 3 fails here, and so does any owned
            // cell or any cell of cost 0.
            if (!(casilla.z == 0 && casilla.x != 0) || casilla.x > puntosCoste) return false;
            else if (turno == 0) // Si es el movimiento inicial, no necesitas un vecino
            {
                // The opening placement ignores neighbours but only accepts cells worth at least 2
                // points.
                if (!(casilla.y > 1))
                    return false;
                    
                return true;
            }
            else
            {  
                // Row parity chooses the offset table; off-map neighbours return -1 from dameBando
                // and so never match bando.
                if ((coord.y % 2 == 0 && (dameBando(coord + NW_PAR) == bando       ||
                                          dameBando(coord + NE_PAR) == bando       ||
                                          dameBando(coord + E_PAR)  == bando       ||
                                          dameBando(coord + SE_PAR) == bando       ||
                                          dameBando(coord + SW_PAR) == bando       ||
                                          dameBando(coord + W_PAR)  == bando)) 
                 || (coord.y % 2 != 0 && (dameBando(coord + NW_IMPAR) == bando      ||
                                          dameBando(coord + NE_IMPAR) == bando      ||
                                          dameBando(coord + E_IMPAR)  == bando      ||
                                          dameBando(coord + SE_IMPAR) == bando      ||
                                          dameBando(coord + SW_IMPAR) == bando      ||
                                          dameBando(coord + W_IMPAR)  == bando   ))) return true; 
                else return false;
            }
        }
        else
        {
            UnityEngine.Debug.Log("ERROR esOcupable");
            return false;
        }
    }

    /// <summary>
    /// Uses the same cost gate as esOcupable for a later turn, but tests adjacency against the set
    /// inicial instead of the table's owners, so simulations can grow a side without writing to
    /// infoHex.
    /// </summary>
    public virtual bool esExpandible(HashSet<Vector3Int> inicial, Vector3Int coord, int puntosCoste, int bando)
    {
        if (infoHex.ContainsKey(coord))
        {
            Vector3Int casilla = infoHex[coord];
            
            // Accepts only free, passable cells whose cost fits the budget.
            if (!(casilla.z == 0 && casilla.x != 0) || casilla.x > puntosCoste) return false; 
            else if (coord.y % 2 == 0  && (inicial.Contains(coord + NW_PAR) ||
                                           inicial.Contains(coord + NE_PAR) ||
                                           inicial.Contains(coord + E_PAR)  ||
                                           inicial.Contains(coord + SE_PAR) ||
                                           inicial.Contains(coord + SW_PAR) ||
                                           inicial.Contains(coord + W_PAR))) return true; 
            else if (coord.y % 2 != 0  && (inicial.Contains(coord + NW_IMPAR) ||
                                           inicial.Contains(coord + NE_IMPAR) ||
                                           inicial.Contains(coord + E_IMPAR)  ||
                                           inicial.Contains(coord + SE_IMPAR) ||
                                           inicial.Contains(coord + SW_IMPAR) ||
                                           inicial.Contains(coord + W_IMPAR))) return true;
            else return false;
        }
        else
        {
            UnityEngine.Debug.Log("ERROR esExpandible");
            return false;
        }
    }

    /// <summary>
    /// Second step of a turn: a free, passable cell of any cost qualifies when a neighbour in
    /// inicial has cost exactly 1. Every element of inicial that is checked as a neighbour must be
    /// a key of infoHex, or the indexer throws.
    /// </summary>
    public virtual bool esExpandibleSegundoMovimiento(HashSet<Vector3Int> inicial, Vector3Int coord, int bando)
    {
        if (infoHex.ContainsKey(coord))
        {
            Vector3Int casilla = infoHex[coord];
            
            // Rejects owned cells and cost-0 cells, but unlike esExpandible applies no upper limit
            // on cost.
            if (casilla.z != 0 || casilla.x == 0) return false; 
            else if (coord.y % 2 == 0  && ((inicial.Contains(coord + NW_PAR)  && infoHex[coord + NW_PAR].x == 1) ||
                                           (inicial.Contains(coord + NE_PAR)  && infoHex[coord + NE_PAR].x == 1) ||
                                           (inicial.Contains(coord + E_PAR)   && infoHex[coord + E_PAR].x == 1)  ||
                                           (inicial.Contains(coord + SE_PAR)  && infoHex[coord + SE_PAR].x == 1) ||
                                           (inicial.Contains(coord + SW_PAR)  && infoHex[coord + SW_PAR].x == 1) ||
                                           (inicial.Contains(coord + W_PAR)   && infoHex[coord + W_PAR].x == 1))) return true; 
            else if (coord.y % 2 != 0  && ((inicial.Contains(coord + NW_IMPAR)  && infoHex[coord + NW_IMPAR].x == 1) ||
                                           (inicial.Contains(coord + NE_IMPAR)  && infoHex[coord + NE_IMPAR].x == 1) ||
                                           (inicial.Contains(coord + E_IMPAR)   && infoHex[coord + E_IMPAR].x == 1)  ||
                                           (inicial.Contains(coord + SE_IMPAR)  && infoHex[coord + SE_IMPAR].x == 1) ||
                                           (inicial.Contains(coord + SW_IMPAR)  && infoHex[coord + SW_IMPAR].x == 1) ||
                                           (inicial.Contains(coord + W_IMPAR)   && infoHex[coord + W_IMPAR].x == 1))) return true; 
            else return false;
        }
        else
        {
            UnityEngine.Debug.Log("ERROR esExpandible");
            return false;
        }
    }

    /// <summary>
    /// Lists the directions, in the order NW, NE, E, SE, SW, W, whose neighbour belongs to bando
    /// and is not in bolsas. Off-map neighbours give -1 and are skipped.
    /// </summary>
    public List<string> dameDireccionesOcupadas(Vector3Int coord, int bando)
    {
        List<string> aux = new List<string>();
        if (coord.y % 2 == 0) 
        {
            if (dameBando(coord + NW_PAR) == bando && !bolsas.Contains(coord + NW_PAR)) aux.Add("NW");
            if (dameBando(coord + NE_PAR) == bando && !bolsas.Contains(coord + NE_PAR)) aux.Add("NE");
            if (dameBando(coord + E_PAR)  == bando && !bolsas.Contains(coord + E_PAR))  aux.Add("E");
            if (dameBando(coord + SE_PAR) == bando && !bolsas.Contains(coord + SE_PAR)) aux.Add("SE");
            if (dameBando(coord + SW_PAR) == bando && !bolsas.Contains(coord + SW_PAR)) aux.Add("SW");
            if (dameBando(coord + W_PAR)  == bando && !bolsas.Contains(coord + W_PAR))  aux.Add("W");
        }
        else if (coord.y % 2 != 0)
        {
            if (dameBando(coord + NW_IMPAR) == bando && !bolsas.Contains(coord + NW_IMPAR))  aux.Add("NW");
            if (dameBando(coord + NE_IMPAR) == bando && !bolsas.Contains(coord + NE_IMPAR))  aux.Add("NE");
            if (dameBando(coord + E_IMPAR)  == bando && !bolsas.Contains(coord + E_IMPAR))   aux.Add("E");
            if (dameBando(coord + SE_IMPAR) == bando && !bolsas.Contains(coord + SE_IMPAR))  aux.Add("SE");
            if (dameBando(coord + SW_IMPAR) == bando && !bolsas.Contains(coord + SW_IMPAR))  aux.Add("SW");
            if (dameBando(coord + W_IMPAR)  == bando && !bolsas.Contains(coord + W_IMPAR))   aux.Add("W");
        }
        return aux;
    }

    /// <summary>
    /// Returns the six neighbour coordinates in the fixed order NW, NE, E, SE, SW, W (indices 0 to
    /// 5), which compruebaCierreBolsa uses for its wrap-around. Entries can lie outside the table.
    /// </summary>
    public Vector3Int[] dameCoordAdyacentes(Vector3Int coord)
    {
        Vector3Int[] aux = new Vector3Int[6];
        if (coord.y % 2 == 0)
        {
            aux[0] = coord + NW_PAR; aux[1] = coord + NE_PAR; aux[2] = coord +  E_PAR; aux[3] = coord + SE_PAR; aux[4] = coord + SW_PAR; aux[5] = coord +  W_PAR;
        }
        else
        {
            aux[0] = coord + NW_IMPAR; aux[1] = coord + NE_IMPAR; aux[2] = coord +  E_IMPAR; aux[3] = coord + SE_IMPAR; aux[4] = coord + SW_IMPAR; aux[5] = coord +  W_IMPAR;
        }
        return aux;
    }

    /// <summary>
    /// After bandoJugador takes coord, walks the six neighbours clockwise looking for runs of free,
    /// passable cells. A run qualifies only if both of its ends are the player's own cells, off-map
    /// cells or cost-0 cells. esBolsa floods from the first cell of each such run. Areas that reach
    /// no rival cell are added to bolsas and returned.
    /// </summary>
    public List<Vector3Int> compruebaCierreBolsa(Vector3Int coord, int bandoJugador)
    {
        List<Vector3Int> nuevasBolsas = new List<Vector3Int>();
        Vector3Int[] adyacentes = dameCoordAdyacentes(coord);
        int i = 0; 
        // Set when the forward scan wraps from index 5 to 0. It then ends the outer loop after the
        // current neighbour, because by then every run has been seen.
        bool busquedaCompleta = false;
        // Busca en todo el perímetro pero vuelve al principio si ha completado una vuelta porque se puede acercar desde cualquier costado
        while (i < 6 && !busquedaCompleta)
        {
            // Si es tierra blank, desocupada y su vecino anterior es mio o blank (o empezamos la vuelta de 6) o el coste de ese vecino es 0 (impasable)
            if (dameCoste(adyacentes[i]) != 0 && dameBando(adyacentes[i]) == 0 &&
                  (i == 0 ? !(dameBando(adyacentes[5]) != -1 && dameBando(adyacentes[5]) != bandoJugador) || dameCoste(adyacentes[5]) == 0 :
                            !(dameBando(adyacentes[i-1]) != -1 && dameBando(adyacentes[i-1]) != bandoJugador) || dameCoste(adyacentes[i-1]) == 0))
            {
                // Buscamos el vecino no posible de apertura de bolsa a partir de i
                int iAux = i;
                // Moves clockwise past the free, passable cells of the run, wrapping from 5 to 0.
                // It stops at the first owned, off-map or cost-0 neighbour. Such a neighbour
                // always exists, because the run's start required its predecessor to be one.
                do // Buscamos el siguiente 
                {
                    if (iAux == 5)
                    {
                        busquedaCompleta = true;
                        iAux = 0;
                    }
                    else iAux++;

                } while (dameBando(adyacentes[iAux]) == 0 && dameCoste(adyacentes[iAux]) > 0);
                
                // Si el vecino ocupado es mio o blank (o hemos completado una vuelta quiere decir que todos los vecinos eran impasables)
                if (!(dameBando(adyacentes[iAux]) != -1 && dameBando(adyacentes[iAux]) != bandoJugador) || dameCoste(adyacentes[iAux]) == 0)                {
                    // Example for side 1 owning NW, SE and W, with NE, E and SW free: runs NE-E
                    // and SW are each flooded. If SE belonged to side 2 instead, neither would be,
                    // since NE-E ends on a rival and SW follows one.
                    List<Vector3Int> bolsa = new List<Vector3Int>();
                    List<Vector3Int> visitados = new List<Vector3Int>();
                    // Each flood starts with a fresh visitados, so if two runs open onto the same
                    // area, its cells are added once per run. A flood that reaches a rival returns
                    // false, leaves bolsa empty and records nothing.
                    if (esBolsa(adyacentes[i], bandoJugador, ref visitados, ref bolsa) && bolsa.Count > 0) 
                    {
                        nuevasBolsas.AddRange(bolsa);
                    }
                }
                // Si completamos una vuelta entera seguro que hay una bolsa al principio
                else if (busquedaCompleta) 
                {
                    // When the scan has wrapped, the run just examined reaches past index 5, so no
                    // later run is left to check.
                    break;
                }
                
            }
            i++;

        }
        // Appending to the shared list hides these cells from dameCaminos, dameDireccionesOcupadas
        // and pintaSeleccionJugador.
        bolsas.AddRange(nuevasBolsas);
        return nuevasBolsas;
    }

    // Comprueba si las casillas adyacentes a aquella sobre la que se intenta colocar una unidad cerrarían la bolsa si se diera el caso
    private bool esBolsa(Vector3Int coord, int bando, ref List<Vector3Int> visitados, ref List<Vector3Int> bolsa) 
    {
        // Depth-first flood. Own cells, off-map cells (-1), cost-0 cells and already visited cells
        // count as closed walls; any rival cell makes the area open.
        int infoBolsa = dameBando(coord);
        if ((visitados.Contains(coord) || infoBolsa == bando || infoBolsa == -1) || dameCoste(coord) == 0)
            return true;
        else if (infoBolsa != 0) return false;
        else 
        {
            // Marking the cell before recursing stops the search from cycling between neighbours;
            // recursion depth grows with the size of the free area.
            visitados.Add(coord);
            Vector3Int[] adyacentes = dameCoordAdyacentes(coord);
            bool esCerrada = true;
            for(int i = 0; i < 6 && esCerrada; i++)
            {
                // Neighbours outside the table are skipped, and the loop stops at the first open
                // branch, leaving the remaining neighbours unvisited.
                if(infoHex.ContainsKey(adyacentes[i])) esCerrada = esBolsa(adyacentes[i], bando, ref visitados, ref bolsa);
            }
            // A cell is added only after all of its neighbours are checked. One open branch clears
            // everything gathered, so bolsa is empty whenever the top call returns false.
            if (esCerrada)
            {
                bolsa.Add(coord);
            }
            else if(bolsa.Count > 0)
            {
                bolsa.Clear();
            }
            return esCerrada;
        }

    }

    /// <summary>
    /// Destroys every marker from earlier highlights and empties the list; in Unity, Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    public void limpiaSeleccion()
    {
        foreach (GameObject o in selecciones)
            Destroy(o);
        selecciones.Clear();
    }
    /// <summary>
    /// Places a marker on each occupable cell outside bolsas and returns the count, where 0 means
    /// the side has no legal placement with this budget.
    /// </summary>
    public int pintaSeleccionJugador(int turno, int puntosCosteTurnoActual, int colorJugador, int bando)
    {
        int numCasillasOcupables = 0;
        foreach (Vector3Int coord in infoHex.Keys)
            if (!bolsas.Contains(coord) && esOcupable(coord, turno, puntosCosteTurnoActual, bando))
            {
                selecciones.Add(creaSeleccion(colorJugador, coord));
                numCasillasOcupables++;
            }
        return numCasillasOcupables;
    }
    /// <summary>
    /// Adds a single marker, flagged as not belonging to the player, to the same list that
    /// limpiaSeleccion clears.
    /// </summary>
    public void pintaSeleccionNoJugador(int colorJugador, Vector3Int coord)
    {
        selecciones.Add(creaSeleccion(colorJugador, coord, false));
    }

    /// <summary>
    /// Returns the occupable cells for the AI; unlike pintaSeleccionJugador, it does not skip cells
    /// in bolsas.
    /// </summary>
    public List<Vector3Int> dameCandidatosInicialesIA(int turno, int puntosCosteTurnoActual, int bando)
    {
        List<Vector3Int> candidatos = new List<Vector3Int>();
        foreach (Vector3Int coord in infoHex.Keys)
            if (esOcupable(coord, turno, puntosCosteTurnoActual, bando))
                 candidatos.Add(coord);
        return candidatos;
    }
    /// <summary>
    /// Chooses from candidatos by level. Above level 1 at game start, it takes the cell nearest the
    /// origin. At level 3 later on, it takes the best damePuntosCandidato score. Otherwise it picks
    /// at random among the hottest cells of dameMapaCalor. Vector3Int.back marks that nothing was
    /// chosen.
    /// </summary>
    public Vector3Int damecasillaIA(int turno, int puntosCosteTurnoActual, int numJugadores, int colorJugador, int bando, List<Vector3Int> candidatos, int nivel = 2, bool inicioPartida = false)
    {
        List<Vector3Int> casillasGanadoras = new List<Vector3Int>();
        UnityEngine.Debug.Log("entrando IA nivel " + nivel.ToString());
                    
        // Level 3 at game start also takes this branch, while level 1 at game start falls through
        // to the heat-map branch.
        if (nivel > 1 & inicioPartida)
        {
            float distMin = 999;
            float dist = 0;
            // Distance is Euclidean from the cell coordinate to (0,0,0). Ties keep the earliest
            // candidate, and cells 999 or more away are never chosen, so an empty or distant list
            // returns Vector3Int.back.
            Vector3Int mejorCasilla = Vector3Int.back;
            foreach(Vector3Int v in candidatos)
            {
                dist = Vector3Int.Distance(v, Vector3Int.zero);
                UnityEngine.Debug.Log("Distancia a centro de " + v.ToString() + ":" + dist.ToString());
                if(dist < distMin)
                {
                    distMin = dist;
                    mejorCasilla = v;
                }
            }
            UnityEngine.Debug.Log("Candidato elegido: " + mejorCasilla.ToString());
            return mejorCasilla;
        }
        else if (nivel == 3 && !inicioPartida)
        {
            int maxPuntos = 0;
            int puntos = 0;
            // Only a score above 0 replaces the default, so when every candidate scores 0, or
            // there are none, the result is Vector3Int.back; ties keep the first candidate.
            Vector3Int mejorCasilla = Vector3Int.back;
            foreach (Vector3Int v in candidatos)
            {
                puntos = damePuntosCandidato(v, puntosCosteTurnoActual, numJugadores, colorJugador, bando);
                if (puntos > maxPuntos)
                {
                    maxPuntos = puntos;
                    mejorCasilla = v;
                }
            }
            return mejorCasilla;
        }
        else
        {
                // Every candidate must be a key of the heat map, meaning unowned with positive
                // cost, or the lookup throws.
                Dictionary<Vector3Int, int> dicCalor = dameMapaCalor(turno, puntosCosteTurnoActual, numJugadores, colorJugador, bando, nivel);
                // Because max starts at 0 and winners are matched with ==, all-zero heat makes
                // every candidate a winner, so the list is empty only when candidatos is.
                int max = 0;
                foreach (Vector3Int coo in candidatos)
                    if (dicCalor[coo] > max) max = dicCalor[coo];
                foreach (Vector3Int coo in candidatos)
                    if (dicCalor[coo] == max) casillasGanadoras.Add(coo);

                if (casillasGanadoras.Count > 0)
                {
                    UnityEngine.Debug.Log("Candidatos elegidos: " + casillasGanadoras.Count.ToString());
                    // Ties are broken with the map's shared generator, which advances on every
                    // call that reaches this line.
                    return casillasGanadoras[mapa.RandomObject.Next(0, casillasGanadoras.Count)];
                }
                return Vector3Int.back;
        }
                

    }

    /// <summary>
    /// Scores c by simulating greedy growth. Each side i+1 starts from the cells it owns; side
    /// bando also gets c, with c's cost taken from its budget. Sides then take turns, beginning
    /// with bando. The score is the points of every cell bando ends with, cells it already owned
    /// included. The simulation only reads infoHex and keeps its state in local sets.
    /// </summary>
    public int damePuntosCandidato(Vector3Int c, int puntosCosteTurnoActual, int numJugadores, int colorJugador, int bando)
    {
        
        // Sides are numbered 1 to numJugadores and stored at index side-1, so bando must lie in
        // that range.
        HashSet<Vector3Int>[] conJugadores = new HashSet<Vector3Int>[numJugadores];
        HashSet<Vector3Int> origenesExpansion = new HashSet<Vector3Int>();
        HashSet<Vector3Int> candidatos = new HashSet<Vector3Int>();

        bool expandir;
            
        int puntos;
        //Expando todo
        
        for(int i = 0; i < numJugadores; i++)
        {
            conJugadores[i] = new HashSet<Vector3Int>();
            foreach (Vector3Int coord in infoHex.Keys)
            {
                if (dameBando(coord) == i+1) candidatos.Add(coord);
            }
            conJugadores[i].UnionWith(candidatos);
            origenesExpansion.UnionWith(candidatos);
            // Example: with a budget of 2 and c costing 1, bando's first simulated turn has 1
            // point left, so it takes only cost-1 cells and gets no second step.
            if(i + 1 == bando) 
            { 
                conJugadores[i].Add(c);
                origenesExpansion.Add(c);
                puntosCosteTurnoActual -= dameCoste(c);

            }
            candidatos.Clear();
        }
        candidatos.Clear();
        // origenesExpansion holds every cell any side has claimed, so each cell goes to the first
        // side that reaches it, and later sides skip it.
        expandir = true;
        while(expandir)
        {
            int iJ = bando - 1;
            do
            {
                    // A side with no budget left skips its turn without ending the simulation;
                    // this can happen only on bando's first turn, when c costs the whole budget or
                    // more.
                    if (puntosCosteTurnoActual > 0)
                    {
                        foreach (Vector3Int coord in infoHex.Keys)
                        {
                            if (!origenesExpansion.Contains(coord) && esExpandible(conJugadores[iJ], coord, puntosCosteTurnoActual, bando)) candidatos.Add(coord);
                        }
                        if (candidatos.Count() > 0)
                        {
                            conJugadores[iJ].UnionWith(candidatos);
                            origenesExpansion.UnionWith(candidatos);
                            candidatos.Clear();
                            // Each step costs one budget point no matter how many cells it takes
                            // or what they cost; the first step adds every reachable cell at once.
                            puntosCosteTurnoActual--;
                            // With budget left, a second step adds free cells next to cost-1 cells
                            // of the set, with no cost limit.
                            if (puntosCosteTurnoActual > 0)
                            {
                                foreach (Vector3Int coord in infoHex.Keys)
                                {
                                    if (!origenesExpansion.Contains(coord) && esExpandibleSegundoMovimiento(conJugadores[iJ], coord, bando)) candidatos.Add(coord);
                                }
                                if (candidatos.Count() > 0)
                                {
                                    conJugadores[iJ].UnionWith(candidatos);
                                    origenesExpansion.UnionWith(candidatos);
                                    candidatos.Clear();
                                }
                            }
                        }
                        else
                        {
                            // The simulation ends only when bando finds nothing to take; the
                            // current round still finishes for the other sides.
                            if (iJ == bando -1) expandir = false;
                        }
                        candidatos.Clear();
                    }

                // Every turn after the first uses a fixed budget of 2.
                puntosCosteTurnoActual = 2;
                    
                if(iJ < numJugadores - 1)  iJ++; else iJ = 0; 

            }while(iJ != bando - 1);
        }
        puntos = 0;
        foreach (Vector3Int v in conJugadores[bando - 1])
        {
            puntos += damePuntos(v);

        }
        // A cost-1 candidate is counted a second time; for example, c worth 3 points with cost 1
        // adds 6 in total.
        if (dameCoste(c) == 1) puntos += damePuntos(c);
        return puntos;

    }

    /// <summary>
    /// Gives heat to each free, passable cell. Cells worth more than 1 point radiate heat that
    /// halves with each ring. At level 2 after the first turn, cells where bando's simulated growth
    /// meets a rival's also radiate, with a bonus. Owned cells and cost-0 cells get no entry, so
    /// heat neither lands on them nor passes through them.
    /// </summary>
    public Dictionary<Vector3Int, int> dameMapaCalor(int turno, int puntosCosteTurnoActual, int numJugadores, int colorJugador, int bando, int nivel)
    {
        List<Vector3Int> casillasCalientes = new List<Vector3Int>();

        List<Vector3Int> casillasPosibles = infoHex.Keys.ToList();

        Dictionary<Vector3Int, int> calorHex = new Dictionary<Vector3Int, int>();

        foreach(KeyValuePair<Vector3Int, Vector3Int> kvp in infoHex)
        {
            if(kvp.Value.z == 0 && kvp.Value.x > 0) 
            {
                calorHex.Add(kvp.Key, 0);
                // Sources are free cells worth at least 2 points.
                if (kvp.Value.y > 1) casillasCalientes.Add(kvp.Key);
            }
        }
        UnityEngine.Debug.Log("calorHex.Count " + calorHex.Count.ToString());
        HashSet<Vector3Int> casillasBloqueo = new HashSet<Vector3Int>();
        // Unlike in damePuntosCandidato, the sides' sets may overlap here: each side grows on its
        // own, and a cell in both bando's set and a rival's set is a contact cell.
        if (nivel == 2 && turno > 0) // Nivel 2, el turno inicial caliente depende de los bloqueos de expansión con otros jugadores
        {
            // Saca el número de casillas de cada jugador y calcula donde se pinta más caliente (irrelevante)
            HashSet<Vector3Int>[] conJugadores = new HashSet<Vector3Int>[numJugadores];
            HashSet<Vector3Int> casillasJugadorAux = new HashSet<Vector3Int>();
            for(int i = 0; i < numJugadores; i++)
            {
                conJugadores[i] = new HashSet<Vector3Int>();
                foreach(Vector3Int coord in casillasPosibles)
                {
                    if(dameBando(coord) == i + 1) casillasJugadorAux.Add(coord);
                }
                conJugadores[i].UnionWith(casillasJugadorAux);
                casillasJugadorAux.Clear();
            }
            casillasJugadorAux.Clear();

            // Dependiendo de la dirección en la que me expanda, una vez no tenga posibilidad de expansión termino.
            // La pregunta es cuantas casillas he expandido
            int tamanoInicialJugador = conJugadores[bando - 1].Count;
            UnityEngine.Debug.Log("tamanoInicialJugador " + tamanoInicialJugador.ToString());
            bool expandir = false;
            do
            {
                // Primero pintamos las expansiones con 1 punto
                for (int i = 0; i < numJugadores; i++)
                {
                    foreach (Vector3Int coord in casillasPosibles)
                    {
                        if (!conJugadores[i].Contains(coord) && esExpandible(conJugadores[i], coord, puntosCosteTurnoActual, bando)) casillasJugadorAux.Add(coord);

                    }
                    conJugadores[i].UnionWith(casillasJugadorAux);
                    casillasJugadorAux.Clear();
                }
                // Each round gives every side a full-budget step and then a reduced one; bando
                // skips the second step once its budget reaches 0, while rivals always take it.
                puntosCosteTurnoActual --;
                casillasJugadorAux.Clear();
                 for (int i = 0; i < numJugadores; i++)
                {
                    if (i != bando - 1 || (i == bando - 1 && puntosCosteTurnoActual > 0))
                    {
                        foreach (Vector3Int coord in casillasPosibles)
                        {
                            if (!conJugadores[i].Contains(coord) && esExpandible(conJugadores[i], coord, puntosCosteTurnoActual, bando)) casillasJugadorAux.Add(coord);

                        }
                        conJugadores[i].UnionWith(casillasJugadorAux);
                        casillasJugadorAux.Clear();
                    }
                }

                 casillasJugadorAux.Clear();
                 // Ends the search as soon as bando's set shares a cell with any rival set.
                 for (int i = 0; i < numJugadores && !expandir; i++)
                {
                    if(i != bando - 1) expandir = conJugadores[bando - 1].Intersect(conJugadores[i]).Count() > 0;
                }

                 // From the second round on, every side starts with a budget of 2.
                 puntosCosteTurnoActual = 2;

                 // Growth is compared with the size before this step. Once the side stops growing
                 // without meeting a rival, it is cut off and the loop stops. Without this check the
                 // loop would never end.
                 if(conJugadores[bando - 1].Count == tamanoInicialJugador)
                {
                    UnityEngine.Debug.Log("jugador encerrado, salimos");
                    expandir = true;

                }
                 tamanoInicialJugador = conJugadores[bando - 1].Count;

            } while (!expandir);

            if(!expandir) UnityEngine.Debug.Log("ERROR: no hay fronteras entre jugadores");
            else
            {
                // Collects all contact cells; this is empty when the loop ended because bando
                // stopped growing without meeting a rival.
                for (int i = 0; i < numJugadores; i++)
                {
                    if (i != bando - 1) casillasBloqueo.UnionWith(conJugadores[bando - 1].Intersect(conJugadores[i]).ToList());
                }

            }
            casillasCalientes.AddRange(casillasBloqueo);
            // Distinct removes contact cells that were already sources because of their points, so
            // no cell radiates twice.
            casillasCalientes = casillasCalientes.Distinct().ToList();
                

        }
        foreach(Vector3Int candidato in casillasCalientes)
        {
            // Ahora usamos un BFS para calentar cada casilla en función del valor, que dura un número fijo de casillas
            List<Vector3Int> siguiente = new List<Vector3Int>();
            // visitados is kept per source, so heat from overlapping sources adds up on shared
            // cells.
            List<Vector3Int> visitados = new List<Vector3Int>();
            List<Vector3Int> anillos = new List<Vector3Int>();
            // Source heat is 10 per point, plus 20 for a contact cell. A 3-point source gives 30,
            // and rings 1 to 4 receive 15, 7, 3 and 1 before halving reaches 1 and the loop ends.
            int puntosCasilla = infoHex[candidato].y;
            int calor = puntosCasilla * 10;

            if(nivel == 2 && turno > 0 && casillasBloqueo.Contains(candidato)) calor += 20;
            calorHex[candidato] += calor;
            siguiente.Add(candidato);
            visitados.Add(candidato);

            do
            {
                calor /= 2; 
                anillos = new List<Vector3Int>();
                foreach (Vector3Int o in siguiente)
                {
                    Vector3Int[] coodAux = dameCoordAdyacentes(o);
                    foreach (Vector3Int cAux in coodAux)
                        if (!visitados.Contains(cAux) && calorHex.ContainsKey(cAux))
                        {
                            // A cell costing more than 1 gets the ring heat divided by its cost,
                            // but what passes outward is not reduced: with ring heat 15, a cost-2
                            // cell gets 7 and the next ring still gets 7.
                            if (dameCoste(cAux) > 1) calorHex[cAux] += calor / dameCoste(cAux);
                            else calorHex[cAux] += calor;
                            anillos.Add(cAux);
                            visitados.Add(cAux);

                        }

                }
                siguiente = anillos;

            } while (calor > 1);
            anillos.Clear();
            visitados.Clear();
        }
        UnityEngine.Debug.Log("calorHex.Count 2 " + calorHex.Count.ToString());

        return calorHex;

    }

        /// <summary>
        /// Splits passable cells (cost above 0) into groups connected through their six neighbour
        /// links; each group starts with the first unvisited cell met in the table's enumeration
        /// order.
        /// </summary>
        protected List<List<Vector3Int>> buscaIslas()
        {
            List<Vector3Int> visitados = new List<Vector3Int>();
            List<List<Vector3Int>> islas = new List<List<Vector3Int>>();
            foreach (var kvp in infoHex)
            {
                if (!visitados.Contains(kvp.Key) && dameCoste(kvp.Key) > 0)
                {
                    List<Vector3Int> isla = new List<Vector3Int>();
                    llenaIsla(kvp.Key, ref visitados, ref isla);
                    islas.Add(isla);
                }
            }
            return islas;
        }

        /// <summary>
        /// Recursive flood fill that skips off-map, visited and cost-0 cells; recursion depth can
        /// reach the size of the island.
        /// </summary>
        protected void llenaIsla(Vector3Int coord, ref List<Vector3Int> visitados, ref List<Vector3Int> isla)
        {
            visitados.Add(coord);
            isla.Add(coord);
            Vector3Int[] cooAux = dameCoordAdyacentes(coord);
            for (int i = 0; i < 6; i++)
                if (infoHex.ContainsKey(cooAux[i]) && !visitados.Contains(cooAux[i]) && dameCoste(cooAux[i]) > 0)
                    llenaIsla(cooAux[i], ref visitados, ref isla);
        }

        /// <summary>
        /// Returns the settings held by the Hexamap object, for saving.
        /// </summary>
        public SettingsMap GetMapSettingsForSave()
        {
            return mapa._settings;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so any change the caller makes alters the map
        /// state.
        /// </summary>
        public Dictionary<Vector3Int, Vector3Int> GetMapInfoHexesForSave()
        {
            return infoHex;
        }

        /// <summary>
        /// Returns the live list, so changes the caller makes affect later enclosure checks.
        /// </summary>
        public List<Vector3Int> GetBolsasForSave()
        {
            return bolsas;
        }

        /// <summary>
        /// Copies the given list, so later changes to the caller's list do not reach bolsas; the
        /// parameter hides the field, which is why this.bolsas is used.
        /// </summary>
        public void SetBolsasFromSave(List<Vector3Int> bolsas)
        {
            this.bolsas = new List<Vector3Int>(bolsas);
        }

}
