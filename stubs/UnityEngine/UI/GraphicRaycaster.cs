// Stands in for UnityEngine.UI.GraphicRaycaster: a component that can be switched on and off; there is
// no pointer to cast, so it finds nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
