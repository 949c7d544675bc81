using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

[Serializable]
public class Jugador : INetworkSerializable
{
    public int colorJugador;
    public int bandoJugador;
    public int puntosJugador;
    public bool esIA;
    public ulong localClientId;
    // The players in turn order; each number is also the player's colour (GameUtilities).
    public const int JugadorUno = 0, JugadorDos = 1, JugadorTres = 2, JugadorCuatro = 3, JugadorCinco = 4, JugadorSeis = 5;

    public Jugador(int bando,int color, bool IA)
    {
        bandoJugador = bando;
        colorJugador = color;
        puntosJugador = 0;
        esIA = IA;
        // Client id starts at 0 until an owning client is assigned.
        localClientId = 0;
    }

    public Jugador(Jugador jugadorToCopy)
    {
        colorJugador = jugadorToCopy.colorJugador;
        bandoJugador = jugadorToCopy.bandoJugador;
        puntosJugador = jugadorToCopy.puntosJugador;
        esIA = jugadorToCopy.esIA;
        localClientId = jugadorToCopy.localClientId;
    }

    /// <summary>
    /// Parameterless constructor lets Netcode create an empty instance before NetworkSerialize
    /// fills it on the reading side.
    /// </summary>
    public Jugador(){}

    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        if (serializer.IsReader)
        {
            // Reads must follow the exact field order the writer uses (colour, side, points, IA
            // flag, client id); reordering or adding a field on one side only misaligns every
            // following value.
            var reader = serializer.GetFastBufferReader();
            reader.ReadValueSafe(out colorJugador);
            reader.ReadValueSafe(out bandoJugador);
            reader.ReadValueSafe(out puntosJugador);
            reader.ReadValueSafe(out esIA);
            reader.ReadValueSafe(out localClientId);
        }
        else
        {
            var writer = serializer.GetFastBufferWriter();
            writer.WriteValueSafe(colorJugador);
            writer.WriteValueSafe(bandoJugador);
            writer.WriteValueSafe(puntosJugador);
            writer.WriteValueSafe(esIA);
            writer.WriteValueSafe(localClientId);
        }
    }
}
