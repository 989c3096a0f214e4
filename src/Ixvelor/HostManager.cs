/*
 * A component that holds one host string and nothing else.
 */
using UnityEngine;

namespace Ixvelor
{
	public class HostManager : MonoBehaviour
	{
		public string host;
	}
}
