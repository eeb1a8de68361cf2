/*
 * Plays two one-shot particle bursts and deactivates straight away, leaving the particles to
 * finish and destroy themselves. The energy burst sits at Point moved by depthOffset. The rush
 * burst is shifted by centerOffset, which is mirrored vertically for enemies. For enemies it is
 * also raised by the gap between the squads. It sits 1 unit lower in z than the energy burst.
 */
using UnityEngine;

namespace Battle.Visual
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
            // The fields are replaced by the new instances, so from here on they refer to the
            // scene copies.
            energyParticlesPrefab = Instantiate(energyParticlesPrefab);
            rushParticlesPrefab = Instantiate(rushParticlesPrefab);
            PlaceObjectInSelf(energyParticlesPrefab, true);
            PlaceObjectInSelf(rushParticlesPrefab, true);

            Vector2 centerOffsetInt = centerOffset;
            if(isEnemy)
            {
                centerOffsetInt.y = -centerOffsetInt.y;
            }

            Point = new Vector3(Point.x, Point.y, Point.z + depthOffset);

            energyParticlesPrefab.transform.position = Point;
            Vector3 tempPosition = rushParticlesPrefab.transform.position;
            tempPosition.x += centerOffsetInt.x;
            tempPosition.y += centerOffsetInt.y;
            
            if(isEnemy)
            {
                Vector3 positionOffset = HeroesSquadUI.EnemySquad.Position;
                // Example: for an enemy, a centerOffset of (0,50) becomes (0,-50). With squads at
                // y 300 and -300, the rush moves up 600, ending 550 above its placed position.
                float yOffset = positionOffset.y - HeroesSquadUI.PlayerSquad.Position.y;
                tempPosition.y += yOffset;
            }

            tempPosition.z = Point.z - 1;
            rushParticlesPrefab.transform.position = tempPosition;
            
            energyParticlesPrefab.loop = false;
            rushParticlesPrefab.loop = false;

            energyParticlesPrefab.Play();
            rushParticlesPrefab.Play();

            energyParticlesPrefab.gameObject.AddComponent<ParticleSystemAutoDestroy>();
            rushParticlesPrefab.gameObject.AddComponent<ParticleSystemAutoDestroy>();

            OnDeactivate();
        }
    }
}
