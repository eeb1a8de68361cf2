/*
 * Plays two one-shot particle effects when shown and deactivates at once. The energy burst sits at
 * the caster point, and the rush burst is offset from its own placed position. Both get
 * ParticleSystemAutoDestroy added after they start playing.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveEnergyRushVisual : AbilityActiveIdleVisual
    {
        [SerializeField]
        private ParticleSystem energyParticlesPrefab;

        [SerializeField]
        private ParticleSystem rushParticlesPrefab;

        [SerializeField]
        private Vector2 centerOffset = Vector2.zero;

        protected override void OnShow()
        {
            base.OnShow();

            // The serialized prefab fields are overwritten with the new instances, so after OnShow
            // they refer to the scene copies.
            energyParticlesPrefab = Object.Instantiate(energyParticlesPrefab) as ParticleSystem;
            rushParticlesPrefab = Object.Instantiate(rushParticlesPrefab) as ParticleSystem;
            PlaceObjectInSelf(energyParticlesPrefab, true);
            PlaceObjectInSelf(rushParticlesPrefab, true);

            var correctedOffset = centerOffset;
            // Enemy casts mirror the offset in y, and further down they also add the gap between
            // the enemy and player squad y positions.
            if (isEnemy) correctedOffset.y = -correctedOffset.y;

            Point = new Vector3(Point.x, Point.y, Point.z + depthOffset);

            energyParticlesPrefab.transform.position = Point;
            // Starts from the rush instance's own position after placement, not from Point.
            var rushPosition = rushParticlesPrefab.transform.position;
            rushPosition.x += correctedOffset.x;
            rushPosition.y += correctedOffset.y;

            if (isEnemy)
			{
                var enemyYPositionCompensation = HeroesSquadUI.EnemySquad.Position.y - HeroesSquadUI.PlayerSquad.Position.y;
                rushPosition.y += enemyYPositionCompensation;
            }

            // Rush depth is tied to the energy point, one unit lower in z.
            rushPosition.z = Point.z - 1f;

            rushParticlesPrefab.transform.position = rushPosition;

            energyParticlesPrefab.loop = false;
            rushParticlesPrefab.loop = false;
            energyParticlesPrefab.Play();
            rushParticlesPrefab.Play();

            energyParticlesPrefab.gameObject.AddComponent<ParticleSystemAutoDestroy>();
            rushParticlesPrefab.gameObject.AddComponent<ParticleSystemAutoDestroy>();
            // Deactivation does not wait for the particles to finish.
            OnDeactivate();
        }
    }
}
