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
    /// <summary>The scripts only import TMPro; this keeps the namespace and a text component.</summary>
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        public string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    }
}
