using System.Collections;
using UnityEngine;

namespace Ixvelor.Coroutines
{
	/// <summary>
	/// Runs coroutines for code that is no MonoBehaviour, on a hidden object kept across scenes.
	/// </summary>
	public class CoroutineTool : Singleton<CoroutineTool>
	{
		public static Coroutine Run(IEnumerator routine)
		{
			return Instance.StartCoroutine(routine);
		}
	}
}
