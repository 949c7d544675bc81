/*
 * Holds one player's colour, side, score, AI flag and owning client id, and sends them over
 * Netcode. The three-argument constructor sets a fresh player, and the copy constructor clones
 * one. The empty constructor leaves every field at its default until NetworkSerialize reads it in.
 */
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

[Serializable]
public class Jugador : INetworkSerializable
{
    // Player colours, 0 to 5 in seat order (GameUtilities.GetColorForPlayer).
    public const int JugadorUno = 0;
    public const int JugadorDos = 1;
    public const int JugadorTres = 2;
    public const int JugadorCuatro = 3;
    public const int JugadorCinco = 4;
    public const int JugadorSeis = 5;

    public int colorJugador;
    public int bandoJugador;
    public int puntosJugador;
    public bool esIA;
    public ulong localClientId;

    /// <summary>
    /// Score and client id start at zero; the parameter order is side before colour.
    /// </summary>
    public Jugador(int bando,int color, bool IA)
    {
        bandoJugador = bando;
        colorJugador = color;
        puntosJugador = 0;
        esIA = IA;
        localClientId = 0;
    }

    /// <summary>
    /// Every field is a value type, so the copy shares no state with its source.
    /// </summary>
    public Jugador(Jugador jugadorToCopy)
    {
        colorJugador = jugadorToCopy.colorJugador;
        bandoJugador = jugadorToCopy.bandoJugador;
        puntosJugador = jugadorToCopy.puntosJugador;
        esIA = jugadorToCopy.esIA;
        localClientId = jugadorToCopy.localClientId;
    }

    public Jugador(){}

    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        // Reads and writes must keep the same field order, or every later value is corrupted.
        if (serializer.IsReader)
        {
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
