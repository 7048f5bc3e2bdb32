// Stand-in for the UnityEngine.UI.Extensions CurlEf component and the TMPro namespace: plain components, nothing drawn.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    /// <summary>Only the type of a serialized field in GalaxyPlanet; no behaviour.</summary>
    public class CurlEf : MonoBehaviour { }
}

namespace TMPro
{
    /// <summary>The scripts only import TMPro; this keeps the namespace.</summary>
    public class TextMeshProUGUI : MaskableGraphic { }
}
