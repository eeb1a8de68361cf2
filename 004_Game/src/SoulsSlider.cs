/*
 * Shows a hero's soul count on a Slider, with a "count/target" label measured against the hero's
 * upgrade target. While autoUpdate is on, LateUpdate redraws whenever the count changes. Animate
 * tweens from a given count to the current one over one second. When the hero cannot upgrade, the
 * bar shows full and the label adds the target to the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.Settings;
using Local;

public class SoulsSlider : MonoBehaviour {

	[SerializeField]protected Gradient gradient;
	[SerializeField]private Text sliderText;
	private Slider slider;
	protected Color32[] colors;

	public Local.HeroProgress Hero {get;set;}

	[SerializeField]
	protected Color32 topColorMax = Color.white;
	[SerializeField]
	protected Color32 bottomColorMax = Color.black;

	[SerializeField]
	public bool autoUpdate = true;

	private void Awake(){
		slider = GetComponent<Slider>();
		colors = gradient.GetColors();
	}

	public void Animate(int from)
	{
		ChangeSlider(from);
		StartCoroutine(AnimateRoutine(from, Hero.CurrentSoulCount));
	}

	private int lastCount = -1;
	private void LateUpdate(){
		if(autoUpdate == false || Hero == null)
			return;
		var newCount = Hero.CurrentSoulCount;
		if(newCount == lastCount)
			return;

		gradient.enabled = false;
		ChangeSlider(newCount);
		gradient.enabled = true;
	}

	public virtual void ChangeSlider(int count)
	{
		// Stores the count as lastCount so that LateUpdate skips frames where it is unchanged.
		// Negative counts are shown as 0.
		int countText = lastCount = Mathf.Max(0, count);
		ChangeSlider (countText, countText);
	}

	void ChangeSlider(int countText, float countSlider)
	{
		var target = HeroProgress.GetUpgradeTarget(Hero.Settings);
		var canUpgrade = SingletonBehaviour<HeroUpgrade>.Instance.CanUpgrade(Hero.Settings);

		slider.normalizedValue = canUpgrade ? Mathf.Clamp01(countSlider / target) : 1;
		sliderText.text = string.Format("{0}/{1}", canUpgrade ? countText : countText + target, target);
	}

	IEnumerator AnimateRoutine(int from, int to)
	{
		float time = 0;
		float animationDuration = 1f;
		while(time < animationDuration)
		{
			// The fractional count moves the bar smoothly while the label shows its floor.
			float count = Mathf.LerpClamp(from, to, time / animationDuration);
			ChangeSlider(Mathf.FloorToInt(count), count);
			time += Time.deltaTime;
			yield return null;
		}
		autoUpdate = true;

	}

}
