/*
 * Round-trips a Jugador through Netcode's FastBufferWriter and FastBufferReader and checks that
 * every field comes back and that reading consumes exactly the bytes written.
 */
using Unity.Collections;
using Unity.Netcode;
using Xunit;

namespace Game.Tests
{
    public class JugadorSerializationTests
    {
        [Fact]
        public void NetworkSerializationReadsBackEveryFieldWritten()
        {
            var jugador = new Jugador(2, 4, true) { puntosJugador = 37, localClientId = 5 };
            var writer = new FastBufferWriter(8, Allocator.Temp, 64);

            writer.WriteNetworkSerializable(jugador);
            var reader = new FastBufferReader(writer, Allocator.Temp);
            reader.ReadNetworkSerializable(out Jugador copy);

            // The constructor's first argument lands in bandoJugador and its second in
            // colorJugador.
            Assert.Equal((4, 2, 37, true, 5UL), (copy.colorJugador, copy.bandoJugador, copy.puntosJugador, copy.esIA, copy.localClientId));
            Assert.Equal(writer.Length, reader.Position);
        }
    }
}
