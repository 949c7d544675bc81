/*
 * Pans and zooms the main orthographic camera over a rectangular map. Inicia must run first: it
 * stores the camera, derives the limits with room for a bar of anchoPixelsBarra pixels, and starts
 * fully zoomed out and centred. Update then moves the view with keys or the screen-edge mouse,
 * zooms with the wheel and keeps the view inside minX..maxX and minY..maxY. Recoloca recomputes
 * those limits from the stored values.
 */
using UnityEngine;

public class Camara : MonoBehaviour
{
    public int anchoPixelsBarra=30;
    //Movimiento según borde de pantalla
    public int velocidadScroll = 50;
    public int anchuraBordeScroll = 40;

    //Zoom
    public int velocidadZoom = 60;
    public float alturaMin = 7;

    
    //Mapa
    public float minX = 0;
    public float maxX = 0;
    public float minY = 0;
    public float maxY = 30;
    private float descuadreX = 0;
    private float descuadreY = 0;
    private float maxCoordYInitial = 0;

    private Camera camara;

    private void Update()
    {
        // camara stays null until Inicia runs, so Update does nothing before then.
        if (camara)
        {
            Vector3 ratonEnPantalla = Input.mousePosition;

            //Scroll teclado
            float arriba = Input.GetAxisRaw("Vertical");
            float derecha = Input.GetAxisRaw("Horizontal");
            Vector3 posicionCamara = camara.transform.position;
            bool cambia = false;
            // Key input or a mouse within anchuraBordeScroll pixels of an edge pans the view; up
            // or right wins when both directions apply.
            if (arriba > 0 || ratonEnPantalla.y > Screen.height - anchuraBordeScroll)
            {
                posicionCamara += Vector3.up * velocidadScroll * Time.deltaTime;
                cambia = true;
            }
            else if (arriba < 0 || ratonEnPantalla.y < anchuraBordeScroll)
            {
                posicionCamara += Vector3.down * velocidadScroll * Time.deltaTime;
                cambia = true;
            }

            if (derecha > 0 || ratonEnPantalla.x > Screen.width - anchuraBordeScroll)
            {
                posicionCamara += Vector3.right * velocidadScroll * Time.deltaTime;
                cambia = true;
            }
            else if (derecha < 0 || ratonEnPantalla.x < anchuraBordeScroll)
            {
                posicionCamara += Vector3.left * velocidadScroll * Time.deltaTime;
                cambia = true;
            }
            //ZOOM

            float zoomInOut = Input.GetAxis("Mouse ScrollWheel");
            // A negative wheel value zooms out by enlarging orthographicSize, capped at maxY.
            if (zoomInOut < 0 && camara.orthographicSize < maxY)
            {
                camara.orthographicSize += velocidadZoom * Time.deltaTime;

                if (camara.orthographicSize > maxY)
                    camara.orthographicSize = maxY;

                cambia = true;
            }
            else if (zoomInOut > 0 && camara.orthographicSize > alturaMin)
            {
                camara.orthographicSize += -velocidadZoom * Time.deltaTime;

                if (camara.orthographicSize < alturaMin)
                    camara.orthographicSize = alturaMin;

                cambia = true;
            }

            if (cambia)
            {
                // At full zoom-out the view snaps back to its start position instead of being
                // clamped. The exact equality holds because the zoom was clamped to maxY above.
                if (camara.orthographicSize == maxY)//doble barra negra
                    camara.transform.position = new Vector3(descuadreX, descuadreY, Camera.main.transform.position.z);
                else
                {
                    // Half the view width in world units is the half height times the aspect
                    // ratio, e.g. size 10 at 1920x1080 gives 17.78.
                    float anchuraPantalla = camara.orthographicSize * Screen.width / Screen.height;

                    // This keeps the bottom edge of the view at or above minY and the top edge at
                    // or below maxY.
                    if (posicionCamara.y - camara.orthographicSize < minY)
                        posicionCamara = new Vector3(posicionCamara.x, minY + camara.orthographicSize, posicionCamara.z);
                    else if (posicionCamara.y + camara.orthographicSize > maxY)
                        posicionCamara = new Vector3(posicionCamara.x, maxY - camara.orthographicSize, posicionCamara.z);


                    // maxX and minX match the full zoom-out width, so horizontal panning only has
                    // room once zoomed in.
                    if (posicionCamara.x - anchuraPantalla < minX)
                        posicionCamara = new Vector3(minX + anchuraPantalla, posicionCamara.y, posicionCamara.z);
                    else if (posicionCamara.x + anchuraPantalla > maxX)
                        posicionCamara = new Vector3(maxX - anchuraPantalla, posicionCamara.y, posicionCamara.z);

                    camara.transform.position = posicionCamara;
                }
            }

        }
    }

    public void Inicia(float descuadreCentroX, float maxCoordY)
    {
        camara = Camera.main;
        descuadreX = descuadreCentroX;
        maxCoordYInitial = maxCoordY;
        // This is the world height of the pixel bar, taken so that the map's 2*maxCoordY fills the
        // screen minus that bar. For maxCoordY 10, a 30-pixel bar and height 1080: 2*10*30/1050 =
        // 0.571, so maxY = 10.286 and descuadreY = 0.286.
        float anchoBarra = 2 * maxCoordY * anchoPixelsBarra / (Screen.height - anchoPixelsBarra);
        maxY = maxCoordY + anchoBarra / 2;
        minY = -maxCoordY;
        descuadreY = anchoBarra / 2;
        camara.orthographicSize = maxY;
        maxX = descuadreX + camara.orthographicSize * Screen.width / Screen.height;
        minX = descuadreX - camara.orthographicSize * Screen.width / Screen.height;
        camara.transform.position = new Vector3(descuadreX, descuadreY, Camera.main.transform.position.z);
    }
    public void Recoloca()
    {
        // This repeats Inicia with the stored maxCoordYInitial and camera. It needs Inicia to have
        // set camara first.
        float anchoBarra = 2 * maxCoordYInitial * anchoPixelsBarra / (Screen.height - anchoPixelsBarra);
        maxY = maxCoordYInitial + anchoBarra / 2;
        minY = -maxCoordYInitial;
        descuadreY = anchoBarra / 2;
        camara.orthographicSize = maxY;
        maxX = descuadreX + camara.orthographicSize * Screen.width / Screen.height;
        minX = descuadreX - camara.orthographicSize * Screen.width / Screen.height;
        camara.transform.position = new Vector3(descuadreX, descuadreY, Camera.main.transform.position.z);
    }
}
