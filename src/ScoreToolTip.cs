using System.Collections.Generic;
using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace Game.UI
{
    /// <summary>
    /// The score tooltip of the game screen: a line a player with the player's score, in the player's colour.
    /// </summary>
    public class ScoreToolTip : ToolTip
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<ScoreToolTip, UxmlTraits> { }

        public void UpdateScores(List<Jugador> jugadores, Scenario escenario)
        {
            Clear();
            foreach (var jugador in jugadores)
            {
                var label = new Label($"{LocalizationService.LocalizeUIString("Player")} {jugador.bandoJugador}: {jugador.puntosJugador}");
                label.style.color = GameUtilities.GetColorForPlayer(jugador.colorJugador, escenario);
                Add(label);
            }
        }
    }
}
