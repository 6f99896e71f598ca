// Stands in for TextMesh Pro's TextMeshPro component: it holds its text and gradient switch and draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public bool enableVertexGradient;
    }
}
