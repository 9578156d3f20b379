/*
 * Exposes one text field for a chips value and contains no logic.
 */
using UnityEngine;
using TMPro;
using SocketIOClient;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace FunTripleChance{
public class ChipsGrand : MonoBehaviour
{
   public TextMeshProUGUI chipsValueText;
}
}
