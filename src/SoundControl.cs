using UnityEngine;

/// <summary>
/// The background music starts with the first use; effects play once each.
/// </summary>
public class SoundControl : Singleton<SoundControl>, Initable
{
	private AudioSource bgm;
	private AudioSource fx;

	public void init()
	{
		bgm = gameObject.AddComponent<AudioSource>();
		bgm.clip = Resources.Load<AudioClip>("Sound/bgm");
		bgm.Play();
		fx = gameObject.AddComponent<AudioSource>();
	}

	public static void PlayFxs(string name)
	{
		Instance.fx.PlayOneShot(Resources.Load<AudioClip>("Sound/" + name));
	}

	public static void PauseBgm(bool pause)
	{
		if (pause)
			Instance.bgm.Pause();
	}

	public static void ResumeBgm(bool resume)
	{
		if (resume)
			Instance.bgm.UnPause();
	}
}
