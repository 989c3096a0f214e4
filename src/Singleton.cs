using UnityEngine;

public interface Initable
{
	void init();
}

/// <summary>
/// Instance is the scene's T, or a new one kept across scene loads; init runs whenever a new
/// instance is taken, so a destroyed one is found anew.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(instance.gameObject);
				}
				var initable = instance as Initable;
				if (initable != null)
					initable.init();
			}
			return instance;
		}
	}
}

public class SingletonClass<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get { return instance ?? (instance = new T()); }
	}
}
