/*
 * Shows cudgels thrown from StartPoint at EndPoint and uses the point-to-point base only for its
 * Prepare step. The icon (for the main effect only), the cudgel and the damage effect are built
 * hidden, and each is switched on after its own delay; per-shot delays are picked by ShotIndex. A
 * separate timer destroys every container and deactivates the visual after effectTotalTime
 * seconds.
 */
using UnityEngine;

using System.Collections;

namespace Battle.Visual
{
  public class AbilityActivePigCudgelsVisual : AbilityActiveP2PVisual
  {
    [SerializeField] float defaultCudgelRotation = 11.19148f;
    [SerializeField] float delaysOffset = -0.2f;
    [SerializeField] Transform iconPrefab;
    [SerializeField] Transform cudgelPrefab;
    [SerializeField] Transform damageEffectPrefab;
    [SerializeField] float iconDelay;
    [SerializeField] float[] cudgelDelays;
    [SerializeField] float[] damageDelays;
    [SerializeField] float effectTotalTime = 4f;

    public bool IsMainEffect { get; set; }
    public int ShotIndex { get; set; }

    protected override void Prepare()
    {
      base.Prepare();

      // This is set here because Prepare runs at the start of the base flight coroutine, before
      // flyTime is read.
      flyTime = 100500;

      var point = StartPoint;
      point.z += depthOffset;
      StartPoint = point;

      point = EndPoint;
      point.z += depthOffset;
      EndPoint = point;

      if (IsMainEffect)
      {
        var icon = BuildContainer(StartPoint, iconPrefab);
        icon.gameObject.SetActive(false);
        StartCoroutine(
          InvokeWithDelay(
            iconDelay - delaysOffset,
            () => {
              icon.gameObject.SetActive(true);
            }
          )
        );
      }

      var cudgel = BuildContainer(StartPoint, cudgelPrefab);
      // The extra angle is the serialized rotation minus 90 degrees, converted to radians; the
      // default gives about -78.8 degrees.
      cudgel.localRotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, (defaultCudgelRotation - 90) * Mathf.Deg2Rad);
      cudgel.gameObject.SetActive(false);
      // ShotIndex must be a valid index into both cudgelDelays and damageDelays. Subtracting the
      // negative delaysOffset lengthens each delay, so with -0.2 a delay of 0.5 s becomes 0.7 s.
      StartCoroutine(
        InvokeWithDelay(
          cudgelDelays[ShotIndex] - delaysOffset,
          () => {
            cudgel.gameObject.SetActive(true);
          }
        )
      );

      var damageEffect = BuildContainer(EndPoint, damageEffectPrefab);
      damageEffect.gameObject.SetActive(false);
      StartCoroutine(
        InvokeWithDelay(
          damageDelays[ShotIndex] - delaysOffset,
          () => {
            damageEffect.gameObject.SetActive(true);
          }
        )
      );

      StartCoroutine(DeactivateWithDelay(effectTotalTime));
    }

    IEnumerator InvokeWithDelay(float delay, System.Action invokable)
    {
      yield return new WaitForSeconds(delay);
      if (invokable != null)
      {
        invokable();
      }
    }

    IEnumerator DeactivateWithDelay(float delay)
    {
      yield return new WaitForSeconds(delay);
      DestroyContainers();
      OnDeactivate();
    }

    protected override void OnEffectCancel()
    {
      base.OnEffectCancel();
      Fly(EndPoint);
      FlyEnd();
    }
  }
}
