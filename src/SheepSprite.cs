/*
 * Loads one sheep prefab from Resources under SheepSprite/, attaches it as a scaled child and
 * recolors all its sprite renderers. Toggle fades alpha in or out from Update, FadeIn runs a
 * black-to-white coroutine, and TurnBlack freezes the sheep as a silhouette. currentColor is the
 * base tint that Toggle starts from.
 */
using UnityEngine;
using System.Collections;

public class SheepSprite : MonoBehaviour
{
	public float scale = 0.18f;
	private Color currentColor = Color.white;
	private UnityEngine.SpriteRenderer[] sprites;
	private float galleryTimer = 1f;
	private Color begin, end;
	private GameObject mySheep;
	private bool autoDestroy;

	/// <summary>
	/// Showing a new sheep first destroys the previous one and stops any running alpha tween or fade.
	/// </summary>
	public void Show(string sheep, bool hideDestroy = true)
	{
		if (mySheep != null)
		{
			StopAllCoroutines();
			Destroy(mySheep);
			galleryTimer = 1f;
			sprites = new SpriteRenderer[0];
		}
		
		string path = "SheepSprite/"+sheep;
		
		mySheep = (GameObject)Instantiate(Resources.Load(path));
		Transform t = mySheep.transform;
		t.parent = transform;
		t.localPosition = Vector3.zero;
		t.localScale = t.localScale * scale;
		// Inactive children are included, so later tints also reach renderers that become visible
		// afterwards.
		sprites = mySheep.GetComponentsInChildren<SpriteRenderer>(true);
		autoDestroy = hideDestroy;
	}

	public void TurnBlack()
	{
		// Requires a shown sheep with an Animator child; speed 0 holds the animation on its
		// current frame.
		mySheep.GetComponentInChildren<Animator>().speed = 0f;
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = Color.black;
		}
		currentColor = Color.black;
	}

	public void TurnWhite()
	{
		// Only changes the tint the next Toggle uses; sprites keep their color until then.
		currentColor = Color.white;
	}

	public void FadeIn()
	{
		if (mySheep == null) return;
		StartCoroutine(FadeAnimation());
	}

	void Update()
	{
		if (galleryTimer < 1f)
		{
			// At 3.2 per second the tween lasts about 0.31 s, and Lerp clamps the last frame's
			// overshoot to end.
			galleryTimer += Time.deltaTime*3.2f;
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].color = Color.Lerp(begin, end, galleryTimer);
			}
		}
	}

	IEnumerator FadeAnimation()
	{
		Animator anim = mySheep.GetComponentInChildren<Animator>();
		anim.speed = 0f;
		
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = Color.black;
		}
		yield return null;
		
		float timer = 0f;
		while (timer < 1f)
		{
			// At 1.2 per second the fade takes about 0.83 s, after which the animation resumes at
			// normal speed.
			timer += Time.deltaTime*1.2f;
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].color = Color.Lerp(Color.black, Color.white, timer);
			}
			yield return null;
		}
		
		anim.speed = 1f;
	}

	public void Toggle(bool show, bool immediate = false)
	{
		if (mySheep == null) return;

		if (immediate)
		{
			Color bg = currentColor;

			if (!show)
			{
				bg.a = 0f;
			}
			
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].color = bg;
			}
		}
		else
		{
			begin = currentColor;
			end = currentColor;
			
			if (show)
			{
				begin.a = 0f;
			}
			else
			{
				end.a = 0f;
			}
			galleryTimer = 0f;
		}
	}

	public void Hide()
	{
		if (mySheep != null)
		{
			StopAllCoroutines();
			Destroy(mySheep);
			galleryTimer = 1f;
			sprites = new SpriteRenderer[0];
		}
	}

	void OnDisable()
	{
		// A sheep shown with hideDestroy false survives this object being disabled.
		if (autoDestroy) Hide();
	}
}
