// Stand-in for UnityEngine.Events (the UnityAction delegates) and the UnityEngine.UI namespace,
// which the scripts name in a using directive but take nothing from.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    internal static class NamespacePlaceholder { }
}
