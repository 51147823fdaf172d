// Stand-in for Knife Deferred Decals' DeferredDecalsSystem (namespace Knife.DeferredDecals): the
// component that renders decals; nothing is rendered here.
using UnityEngine;

namespace Knife.DeferredDecals
{
	public class DeferredDecalsSystem : MonoBehaviour
	{
	}
}
