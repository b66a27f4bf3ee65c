/*
 * Each frame it moves this object's local position along an animation curve, and for shake its
 * rotation too, then puts it back at the local origin. The static calls go through the instance
 * stored in Start, so one must have started before earthquake or shake is called.
 */
using System.Collections;
using UnityEngine;

public class CameraShake : MBehaviour
{
	public static CameraShake camShake;
	
	//curve parameters are hardcoded to shake
	public AnimationCurve shakeC = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.33f, 1f), new Keyframe(0.66f, 0f), new Keyframe(1f, 0.5f));
	public AnimationCurve equakeC = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.33f, 1f), new Keyframe(0.66f, 0f), new Keyframe(1f, 0.5f));

	private int setCurveTime;

	private void Start()
	{
		camShake = this;
	}

	public static void earthquake(float duration) //shake by position
	{
		camShake.StartCoroutine(camShake.shakeIt(new Vector3(0f, 1f, 0f), Vector3.zero, duration, true));
	}

	public static void shake(Vector3 pos, Vector3 rot) //shake by position & rotation
	{
		camShake.StartCoroutine(camShake.shakeIt(pos, rot, 0.6f, false));
	}
	
	public IEnumerator shakeIt(Vector3 posForce, Vector3 rotForce, float duration, bool earthquake = false)
	{
		float t = Time.deltaTime;
		while(t <= duration)
		{
			//set position
			if(Time.frameCount == setCurveTime)
			{
				transform.localPosition += posForce * (earthquake ? (equakeC.Evaluate((t < 0.25f || duration - t < 0.25f) ? t % 1f : (t - 0.25f)%0.5f) - 0.5f)*5f : (shakeC.Evaluate(t / duration) - 0.5f)*8f);
			}
			else
			{
				// The offset is (curve − 0.5) × 8 for shake, so keyframe values 1 and 0 give +4
				// and −4 times posForce. Earthquakes scale by 5 and, between their first and last
				// quarter second, sample (t − 0.25) % 0.5, e.g. t = 1.0 reads the curve at 0.25.
				transform.localPosition = posForce * (earthquake ? (equakeC.Evaluate((t < 0.25f || duration - t < 0.25f) ? t % 1f : (t - 0.25f)%0.5f) - 0.5f)*5f : (shakeC.Evaluate(t / duration) - 0.5f)*8f );
			}

			//set rotation
			if(!earthquake) transform.localRotation = Quaternion.Euler( (shakeC.Evaluate(t / duration) - 0.5f) * rotForce );
			
			setCurveTime = Time.frameCount;
			t += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}

	void OnDestroy()
	{
		camShake = null;
	}
}
