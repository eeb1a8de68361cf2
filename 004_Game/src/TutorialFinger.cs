/*
 * Shows an animated finger that demonstrates taps, holds, swipes and drags. Awake hides it with
 * zero alpha, a frozen animator and an inactive object. Tap, Down, Swipe and Drag each fade the
 * finger in through Show when alpha is 0, then call themselves again from the fade callback. The
 * running gesture coroutine is stored in fingerAnimation so that Hide and OnDestroy can stop it.
 * Looped gestures reschedule themselves from their completion callbacks. Update reacts when the
 * particles object becomes active by spawning a fresh copy and clearing the original.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public sealed class TutorialFinger : MonoBehaviour
{
	/// <summary>
	/// Seconds each alpha fade takes.
	/// </summary>
	private const float SHOW_HIDE_TIME = 0.35f;

	[SerializeField]
	private string animTap = "finger";
	[SerializeField]
	private string animDown = "fingerDown";
	[SerializeField]
	private string animUp = "fingerUp";
	/// <summary>
	/// Seconds waited after Down and after Up; with `pause`, they also set the repeat period of a
	/// looping Tap.
	/// </summary>
	[SerializeField]
	private float downTime;
	[SerializeField]
	private float upTime;
	[SerializeField]
	private Image image;
	[SerializeField]
	private GameObject particles;

	private Animator animator;
	/// <summary>
	/// activeSelf from the previous frame, so Update reacts only on the frame particles switch on.
	/// </summary>
	private bool lastParticlesEnabled;
	private IEnumerator fingerAnimation;
	/// <summary>
	/// The spawned copy, kept so Hide can stop and destroy it.
	/// </summary>
	private ParticleSystem newParticles;

	private void Awake()
	{
		this.animator = this.GetComponent<Animator>();

		// Speed 0 freezes the animator until a gesture sets it to 1.
		this.animator.speed = 0;
		var color = this.image.color;
		color.a = 0;
		this.image.color = color;

		this.lastParticlesEnabled = this.particles.activeSelf;
		this.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (this.fingerAnimation != null)
		{
			this.StopCoroutine(this.fingerAnimation);
			this.fingerAnimation = null;
		}
	}

	private void Update()
	{
		if (this.particles.activeSelf && !this.lastParticlesEnabled)
		{	
			// Alpha is exactly 1 only after a fade-in has finished, because ChangeAlpha ends by
			// assigning the target value. No copy is spawned while fading.
			if (this.image.color.a == 1)
			{
				// we have to do that hack, because unity does not support rewinding, restarting, etc particles at this moment			
				var newParticles = Instantiate(this.particles);
				newParticles.transform.SetParent(this.particles.transform.parent, false);
				TrickWithParticles(newParticles);
				newParticles.transform.localPosition = this.particles.transform.localPosition;
				
				newParticles.AddComponent<ParticleSystemAutoDestroy>();

				// Save in case we need to stop earlier
				this.newParticles = newParticles.GetComponent<ParticleSystem>();
				this.newParticles.Play(true);
			}

			// Again a hack, we have to disable all of the existing particles
			var particleSystem = this.particles.GetComponent<ParticleSystem>();
			var particles = new ParticleSystem.Particle[particleSystem.particleCount];
			int numberOfParticles = particleSystem.GetParticles(particles);

			for (int i = 0; i < numberOfParticles; ++i)
			{
				var particle = particles[i];
				particle.size = 0;
			}

			// Stop and Clear empty the original system, so only the spawned copy is visible.
			particleSystem.Stop();
			particleSystem.Clear();
		}

		this.lastParticlesEnabled = this.particles.activeSelf;
	}

	/// <summary>
	/// Turns every child system's object off and back on.
	/// </summary>
	private static void TrickWithParticles(GameObject newParticles)
	{
		var systems = newParticles.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i].gameObject.SetActive(false);
			systems[i].gameObject.SetActive(true);
		}
	}

	public void Hide(bool destroyAfterHide = false)
	{
		if (this.fingerAnimation != null)
		{
			this.StopCoroutine(this.fingerAnimation);
			this.fingerAnimation = null;
		}

		// Coroutines cannot start on an inactive object, so the fade runs only when the finger is
		// both visible and active.
		if (this.image.color.a != 0 && this.gameObject.activeInHierarchy)
		{
			this.StartCoroutine(ChangeAlpha(this.image.color.a, 0, SHOW_HIDE_TIME, () =>
			{
				// The callback can run after destruction has begun; Unity's null check on the
				// animator skips the deactivation in that case.
				if (this.animator != null)
				{
					this.animator.speed = 0;
					this.particles.SetActive(false);
					this.gameObject.SetActive(false);
				}

				if (this.newParticles != null)
					Destroy(this.newParticles.gameObject);

				if (destroyAfterHide && this.gameObject != null)
					Destroy(this.gameObject);
			}));

			var particleSystem = this.particles.GetComponent<ParticleSystem>();
			particleSystem.Stop();
			particleSystem.Clear();
		}
		else if (destroyAfterHide && this.gameObject != null)
		{
			Destroy(this.gameObject);
			return;
		}

		// Stops the copy's emission right away, while the fade is still running.
		if (this.newParticles != null)
			this.newParticles.Stop(true);
	}

	public void Tap(Vector3 position, bool loop = false, float pause = 0)
	{
		this.transform.rotation = Quaternion.identity;

		if (this.image.color.a == 0)
		{
			this.Show(position, () => this.Tap(position, loop, pause));
			return;
		}

		this.transform.position = position;
		this.animator.Play(this.animTap, 0, 0);
		this.animator.speed = 1;

		// Repeats every downTime + upTime + pause seconds, for example 0.2 + 0.3 + 1 = 1.5.
		// InvokeAfterDelay does nothing when the total is 0 or less.
		if (loop)
			this.StartCoroutine(this.fingerAnimation = InvokeAfterDelay(this.downTime + this.upTime + pause, () =>
				this.Tap(position, true, pause)));
	}

	public void Down(Vector3 position)
	{
		if	(this.image.color.a == 0)
		{
			this.Show(position, () => this.Down(position));
			return;
		}

		this.transform.position = position;
		this.animator.Play(this.animDown);
		this.animator.speed = 1;
	}

	public void Up()
	{
		this.animator.Play(this.animUp);
		this.animator.speed = 1;
	}

	public void Swipe(Vector3 from, Vector3 to, float time, float pause, bool looped)
	{
		if (from.x == to.x)
		{
			// A vertical move tilts the finger 45 degrees.
			this.transform.rotation = Quaternion2DHelper.RotationWithDegrees(45);
		}
		else
		{
			this.transform.rotation = Quaternion.identity;
		}

		if (this.image.color.a == 0)
		{
			this.Show(from, () => this.Swipe(from, to, time, pause, looped));
			return;
		}

		// Each looped call swaps from and to, so the finger swipes back and forth.
		this.StartCoroutine(this.fingerAnimation = this.SwipeAnimation(from, to, time, pause, looped ? () => this.Swipe(to, from, time, pause, looped) : (System.Action) null));
	}

	public void Drag(Vector3 from, Vector3 to, float time, float tapTime, bool looped)
	{
		if (this.transform == null)
			return;

		if (from.x == to.x)
		{
			this.transform.rotation = Quaternion2DHelper.RotationWithDegrees(45);
		}
		else
		{
			this.transform.rotation = Quaternion.identity;
		}

		if (this.image.color.a == 0)
		{
			// Trace Drag(A, B) at alpha 0. Show(A) runs, then Drag(B, A), which starts
			// DragAnimation(A, B) and moves A to B. When looped, it fades out, calls Drag(A, B)
			// again, and the cycle restarts at A.
			this.Show(from, () => this.Drag(to, from, time, tapTime, looped));
			return;
		}

		this.StartCoroutine(this.fingerAnimation = this.DragAnimation(to, from, time, tapTime, looped ? () => this.StartCoroutine(this.ChangeAlpha(1, 0, SHOW_HIDE_TIME, () =>
			this.Drag(to, from, time, tapTime, looped))) : (System.Action) null));
	}

	private void Show(Vector3 position, System.Action onShowed)
	{
		// The object is activated first because StartCoroutine needs it to be active.
		this.gameObject.SetActive(true);

		this.transform.position = position;
		this.animator.speed = 0;
		this.particles.GetComponent<ParticleSystem>().Clear();
		this.particles.SetActive(false);

		this.StartCoroutine(this.fingerAnimation = this.ChangeAlpha(0, 1, SHOW_HIDE_TIME, onShowed));
	}

	private IEnumerator ChangeAlpha(float from, float to, float animationLength, System.Action onComplete)
	{
		float time = 0;

		var color = this.image.color;
		color.a = from;
		this.image.color = color;

		// time is incremented before the check, so a length not longer than one frame skips the
		// loop and alpha jumps to `to`.
		while((time += Time.deltaTime) < animationLength)
		{
			yield return null;

			if (this.image != null)
			{
				var color2 = this.image.color;
				// Cosine easing: t = 0.5 gives 0.5, and t = 0.25 gives about 0.146.
				color2.a = Mathf.Lerp(from, to, (1 - Mathf.Cos(Mathf.Clamp01(time / animationLength) * Mathf.PI)) / 2);
				this.image.color = color2;
			} else
				break;
		}
			
		if (this.image != null)
		{
			var color2 = this.image.color;
			color2.a = to;
			this.image.color = color2;
		}

		if (onComplete != null)
			onComplete();
	}

	private IEnumerator SwipeAnimation(Vector3 from, Vector3 to, float animationLength, float pause, System.Action onComplete)
	{
		this.Down(from);

		yield return new WaitForSeconds(this.downTime);

		var time = 0f;
		while ((time += Time.deltaTime) < animationLength)
		{
			yield return null;
			this.transform.position = Vector3.Lerp(from, to, (1 - Mathf.Cos(Mathf.Clamp01(time / animationLength) * Mathf.PI)) / 2);
		}

		this.transform.position = to;

		this.Up();

		yield return new WaitForSeconds(this.upTime);
		yield return new WaitForSeconds(pause);

		// fingerAnimation is cleared before the callback, so any coroutine the callback starts
		// becomes the stored one.
		this.fingerAnimation = null;
		if (onComplete != null)
			onComplete();
	}

	private IEnumerator DragAnimation(Vector3 from, Vector3 to, float animationLength, float tapTime, System.Action onComplete)
	{
		this.Down(from);

		// The extra tapTime holds the finger down before it starts moving.
		yield return new WaitForSeconds(this.downTime + tapTime);

		float time = 0;
		while ((time += Time.deltaTime) < animationLength)
		{
			yield return null;
			this.transform.position = Vector3.Lerp(from, to, (1 - Mathf.Cos(Mathf.Clamp01(time / animationLength) * Mathf.PI)) / 2);
		}

		this.transform.position = to;

		this.Up();

		yield return new WaitForSeconds(this.upTime);
		this.fingerAnimation = null;

		if (onComplete != null)
			onComplete();
	}

	private IEnumerator InvokeAfterDelay(float delay, System.Action action)
	{
		if (action != null && delay > 0)
		{
			yield return new WaitForSeconds(delay);
			action();
		}
	}
}
