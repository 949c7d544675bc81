/*
 * Turns mouse clicks on a Grid into placements. A left click spawns a coloured Estandartes prefab
 * at the clicked cell. A right click spawns a Carro or Mula unit and sends it toward a random
 * neighbouring cell. A middle click paints the inspector-assigned tile into the grid's child
 * Tilemap. Each branch maps the mouse position to world space with the main camera, then to a
 * cell, and spawns at that cell's world position, so objects snap to cells rather than to the raw
 * click point. Start must run before a middle click, since it caches the Tilemap that Update
 * writes into.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class GestorTilesTest : MonoBehaviour
{
    // Start is called before the first frame update
    public Grid grid;
    /// <summary>
    /// Tile written by a middle click; it is placed as-is, and a null value clears the clicked cell
    /// instead.
    /// </summary>
    public TileBase tile;
    /// <summary>
    /// Filled once in Start; the first Tilemap found under the grid is the only one ever painted.
    /// </summary>
    Tilemap tilemap;
    void Start()
    {
        // GetComponentInChildren checks the grid's own GameObject first and then its descendants,
        // returning the first Tilemap; it stays null if none exists.
        tilemap = grid.GetComponentInChildren(typeof(Tilemap)) as Tilemap;
    }

    // Update is called once per frame
    void Update()
    {
        // Only one button is handled per frame: the else-if chain gives a left click priority over
        // right, and right over middle, when several go down in the same frame.
        if (Input.GetMouseButtonDown(0)) {
            // The mouse position is in pixels; ScreenToWorldPoint maps it through the main camera,
            // so a camera tagged MainCamera must exist.
            Vector3 World = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // WorldToCell snaps the point to integer cell coordinates, and spawning at CellToWorld
            // of that cell places the object on the cell's position, not on the exact click point.
            Vector3Int celda=grid.WorldToCell(World);
            GameObject Unidad;
            Debug.Log(celda.ToString()+" = "+celda.ToString());
            // The colour is picked by time, not at random: Time.time is divided by 10 and wrapped
            // modulo 8, so each colour lasts ten seconds and the cycle repeats every 80. At 37.5 s
            // the value is 3.75, truncated to 3; at 85 s it is 8.5 % 8 = 0.5, giving 0 again.
            switch((int)(((Time.time)/10)%8)) {
                case 0:
                    // The integer overload of Random.Range excludes the upper bound, so this
                    // yields 0 to 5 with equal odds, one per facing in the prefab name; the order
                    // NW, N, NE, SE, S, SW repeats in every colour block below.
                    switch(Random.Range(0, 6)) {
                        case 0:
                        // Resources.Load looks the prefab up by path on every click; the spawned
                        // banner is not linked back to this manager and gets no direction.
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteRojoNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteRojoN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteRojoNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteRojoSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteRojoS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteRojoSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                // The remaining colour blocks share the same six-way layout and differ only in the
                // colour word in the path.
                case 1:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteNaranjaNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteNaranjaN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteNaranjaNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteNaranjaSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteNaranjaS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteNaranjaSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                case 2:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAmarilloNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAmarilloN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAmarilloNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAmarilloSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAmarilloS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAmarilloSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                case 3:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVerdeNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVerdeN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVerdeNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVerdeSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVerdeS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVerdeSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                case 4:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteTurquesaNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteTurquesaN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteTurquesaNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteTurquesaSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteTurquesaS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteTurquesaSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                case 5:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAzulNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAzulN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAzulNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAzulSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAzulS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteAzulSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                case 6:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVioletaNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVioletaN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVioletaNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVioletaSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVioletaS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteVioletaSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
                // Since Time.time is not negative, 7 is the highest value the modulo can produce,
                // so these eight cases cover every index.
                case 7:
                    switch(Random.Range(0, 6)) {
                        case 0:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteMoradoNW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                         case 1:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteMoradoN"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 2:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteMoradoNE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 3:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteMoradoSE"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 4:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteMoradoS"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                            case 5:
                        Unidad = (GameObject)Instantiate(Resources.Load("Estandartes/EstandarteMoradoSW"),grid.CellToWorld(celda), Quaternion.identity);
                            break;
                    }
                    break;
            }
        }
        else if (Input.GetMouseButtonDown(1)) {
            Vector3 World = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3Int celda=grid.WorldToCell(World);
            // Random.Range(0, 2) returns 0 or 1, giving a Carro or a Mula with equal odds.
            if(Random.Range(0, 2)==0) {
                // CellToWorld snaps the unit to the clicked cell before its first move is chosen.
                GameObject Unidad = (GameObject)Instantiate(Resources.Load("Unidades/Carro"),grid.CellToWorld(celda), Quaternion.identity);
                // Both prefabs must carry a UnidadTest component; storing this manager in gestor
                // gives the unit a reference back to it.
                Unidad.GetComponent<UnidadTest>().gestor=this;
                // Called after placement because dameDirAleatorio reads the unit's position to
                // find its starting cell.
                dameDirAleatorio(Unidad);
            }
            else {          
                GameObject Unidad = (GameObject)Instantiate(Resources.Load("Unidades/Mula"),grid.CellToWorld(celda), Quaternion.identity);
                Unidad.GetComponent<UnidadTest>().gestor=this;
                dameDirAleatorio(Unidad);
            }
        }
        else if (Input.GetMouseButtonDown(2)) {
            // Uses the same screen-to-cell conversion as the other buttons, so painting targets
            // the same cell a spawn would.
            Vector3 World = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3Int celda=grid.WorldToCell(World);
            // Cell coordinates come from grid, and they match the tilemap because the tilemap sits
            // under that grid and shares its layout.
            tilemap.SetTile(celda,tile);
        }
    }
    /// <summary>
    /// Chooses one of six directions for a unit, then sets its animation trigger, its tilt when it
    /// is a Carro, its target position one cell away and its speed. The diagonal offsets depend on
    /// whether the current row is even or odd, so the same direction maps to different cell offsets
    /// on alternate rows.
    /// </summary>
    public void dameDirAleatorio(GameObject o) {
        // The unit's current cell is recomputed from its transform, so the step is always measured
        // from where the object now stands.
        Vector3Int Cel = grid.WorldToCell(o.transform.position);
        UnidadTest Un = o.GetComponent<UnidadTest>();
        // The chosen index is stored on the unit as direccion; 0 to 5 map to NW, NE, E, SE, SW, W
        // in the cases below, an order different from the banner prefabs.
        Un.direccion=Random.Range(0, 6);
         switch(Un.direccion){
            case 0:
                // The trigger name must match a trigger defined in the unit's Animator.
                Un.animator.SetTrigger("NW");
                // Instantiated objects carry the prefab name plus a suffix such as (Clone), and
                // Contains still matches that name. Only Carro units are tilted; a Mula keeps its
                // rotation.
                if(o.name.Contains("Carro")) o.transform.rotation=Quaternion.Euler(0,0,-15);
                // Parity decides the diagonal: from an even row such as (4,2), NW goes to (3,3);
                // from an odd row such as (4,3), it goes straight up to (4,4). In C# a negative
                // odd y gives y%2 == -1, so negative odd rows also take the odd branch.
                if(Cel.y%2==0) Un.destino=grid.CellToWorld(Cel+new Vector3Int(-1,1,0));
                else Un.destino=grid.CellToWorld(Cel+Vector3Int.up);
                // Every case sets the same speed, 0.3, so the direction changes only the target
                // and the visuals.
                Un.velocidad = .3f;
            break;
             case 1:
                Un.animator.SetTrigger("NE");
                 if(o.name.Contains("Carro")) o.transform.rotation=Quaternion.Euler(0,0,15);
                // On an even row NE is straight up at (0,+1). On an odd row it is (+1,+1).
                if(Cel.y%2==0)Un.destino=grid.CellToWorld(Cel+Vector3Int.up);
                else Un.destino=grid.CellToWorld(Cel+new Vector3Int(1,1,0));
                Un.velocidad = .3f;
            break;
             case 2:
                // East and west need no parity check because moving along a row keeps the row
                // index.
                Un.animator.SetTrigger("E");
                 // A rotation of 0 clears any tilt left on a Carro by an earlier diagonal move.
                 if(o.name.Contains("Carro")) o.transform.rotation=Quaternion.Euler(0,0,0);
                Un.destino=grid.CellToWorld(Cel+Vector3Int.right);
                Un.velocidad = .3f;
            break;
             case 3:
                Un.animator.SetTrigger("SE");
                 if(o.name.Contains("Carro")) o.transform.rotation=Quaternion.Euler(0,0,-20);
                // This mirrors NE downward: from an even row SE goes straight down to (x, y-1);
                // from an odd row it goes to (x+1, y-1), so (4,3) goes to (5,2).
                if(Cel.y%2==0)Un.destino=grid.CellToWorld(Cel+Vector3Int.down);
                else Un.destino=grid.CellToWorld(Cel+new Vector3Int(1,-1,0));
                Un.velocidad = .3f;
            break;
             case 4:
                Un.animator.SetTrigger("SW");
                 if(o.name.Contains("Carro")) o.transform.rotation=Quaternion.Euler(0,0,20);
                // From an even row SW goes to (x-1, y-1), so (4,2) goes to (3,1); from an odd row
                // it goes straight down.
                if(Cel.y%2==0)Un.destino=grid.CellToWorld(Cel+new Vector3Int(-1,-1,0));
                else Un.destino=grid.CellToWorld(Cel+Vector3Int.down);
                Un.velocidad = .3f;
            break;
             case 5:
                Un.animator.SetTrigger("W");
                 if(o.name.Contains("Carro")) o.transform.rotation=Quaternion.Euler(0,0,0);
                // W is the plain left neighbour, the reverse of case 2, so it needs no parity
                // check either.
                Un.destino=grid.CellToWorld(Cel+Vector3Int.left);
                Un.velocidad = .3f;
            break;
         }
    }
}
