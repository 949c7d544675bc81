using UnityEngine;

/// <summary>
/// Test unit for GestorTilesTest: walks to destino at velocidad and, once there, asks the test
/// manager for its next step, as Unidad does with its map.
/// </summary>
public class UnidadTest : MonoBehaviour
{
    public Animator animator;
    public Vector3 destino;
    public int direccion;
    public float velocidad;
    public GestorTilesTest gestor;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, destino, Time.deltaTime * velocidad);

        if (Vector3.Distance(transform.position, destino) < 0.001f)
            gestor.dameDirAleatorio(gameObject);
    }
}
