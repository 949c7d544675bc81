/*
 * Moves a unit toward destino at velocidad units per second, or holds it still while estatica is
 * set. When the unit reaches its target, or once Time.time passes tiempoEstatica, it asks mapa for
 * a new direction, and it asks again on every frame while that condition holds.
 */
using UnityEngine;

public class Unidad : MonoBehaviour
{
    public Animator animator;
    public Vector3 destino;
    public string direccion;
    public Mapa mapa;
    public int bando;
    public bool estatica = false;
    public float velocidad = 0.25f;
    public float tiempoEstatica;

    void Awake()
    {
        animator = GetComponent<Animator>();
        direccion = "";
    }

    // Update is called once per frame
    void Update()
    {
        if (estatica)
        {
            if (tiempoEstatica < Time.time)
                mapa.dameNuevaDireccion(gameObject, bando, "");
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, destino, Time.deltaTime * velocidad);

            if (Vector3.Distance(transform.position, destino) < 0.001f)
                mapa.dameNuevaDireccion(gameObject, bando, "");
        }
    }
}
