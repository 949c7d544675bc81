// Stand-in for TMPro: GameScreen and MultiplayerManager name the namespace and use none of its members.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour { }
}
