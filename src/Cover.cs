/*
 * Forces a 9:16 portrait viewport each frame by narrowing and centring the rect of every camera
 * not tagged "cover", once a child camera has been found in Awake.
 */
using UnityEngine;


public class Cover : Singleton<Cover>
{
	public GameObject mCover;
	public Camera mCoverCam;
	public float orgAspect;

	public const float targetAspect = 9.0f / 16.0f;
	// Use this for initialization

	void Awake()
	{
		mCoverCam = this.GetComponentInChildren<Camera>();
	}

	void Start ()
	{
		Instance.On ();
		UpdateAspect ();
	}

	void Update(){
		UpdateAspect ();
	}
	
	public void On()
	{
	}

	public void UpdateAspect()
	{
		if (mCoverCam == null)
			return;
		var cams = Camera.allCameras;
		for (int i = 0; i < cams.Length; i++) {
			var cam = cams[i];
			if (cam == null)
				continue;
			// The test reads the child camera, not `cam`, so once that camera already has the
			// target aspect no camera is changed.
			if(Mathf.Abs(mCoverCam.aspect - targetAspect) <= float.Epsilon)
				continue;
			if(cam.tag == "cover")
				continue;
			cam.aspect = targetAspect;
			float width = Screen.height * targetAspect;
			// Example on a 1920x1080 screen: width = 1080 * 0.5625 = 607.5, so the rect is x ≈
			// 0.342, w ≈ 0.316, centred and full height.
			cam.rect = new Rect((1.0f - width / Screen.width) / 2.0f, 0.0f, width / Screen.width, 1.0f);
		}
	}

	void check()
	{
		if (mCover == null)
			return;
		
		mCover.SetActive(true);
		var c = mCover.GetComponentInChildren<Camera>();
		if (c != null && Mathf.Abs(c.aspect - targetAspect) <= float.Epsilon)
			return;
		
		mCover.SetActive(false);
	}
}
