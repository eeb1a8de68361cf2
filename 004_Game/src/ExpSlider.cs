/*
 * Souls slider variant whose ChangeSlider override ignores every count.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExpSlider : SoulsSlider {

	public override void ChangeSlider(int count){}
}
