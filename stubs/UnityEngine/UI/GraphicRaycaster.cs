// Stand-in for UnityEngine.UI.GraphicRaycaster: only switched on and off; no raycasts are made.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
