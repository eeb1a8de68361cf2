using System.Collections.Generic;

using UnityEngine;

namespace UI.BattleLoading
{
    /// <summary>
    /// A class that handles visualizatio of all left an right avatars
    /// during battle loading
    /// </summary>
    public class HeroesAvatars : MonoBehaviour
    {
        [SerializeField]
        private HeroAvatar avatarPrefab = null;

        [System.NonSerialized]
        private List<HeroAvatar> topAvatars;
        [System.NonSerialized]
        private List<HeroAvatar> bottomAvatars;

        /// <summary>
        /// Avatars settings : min and max X coordinate.
        /// It means that avatars arranged horizontally from topLeft.x
        /// to topRight.x for top avatars.
        /// And from bottomLeft.x to bottomRight.x for bottom ones.
        /// </summary>
        [SerializeField]
        private Vector2 topLineLeft = Vector2.zero;
        [SerializeField]
        private Vector2 topLineRight = Vector2.zero;
        [SerializeField]
        private Vector2 bottomLineLeft = Vector2.zero;
        [SerializeField]
        private Vector2 bottomLineRight = Vector2.zero;


        /// <summary>
        /// The winning side always takes the top line. Before the battle the enemy is on top and
        /// the player at the bottom.
        /// </summary>
        public void Build(Local.HeroProgress[] playerSquad, Local.HeroProgress[] enemySquad, HeroAvatar.HeroState state)
        {
            switch (state)
            {
                case HeroAvatar.HeroState.Winner:
                    Build(playerSquad, HeroAvatar.HeroState.Winner, topLineLeft, topLineRight, ref topAvatars);
                    Build(enemySquad, HeroAvatar.HeroState.Beaten, bottomLineLeft, bottomLineRight, ref bottomAvatars);
                    break;
                case HeroAvatar.HeroState.Beaten:
                    Build(enemySquad, HeroAvatar.HeroState.Winner, topLineLeft, topLineRight, ref topAvatars);
                    Build(playerSquad, HeroAvatar.HeroState.Beaten, bottomLineLeft, bottomLineRight, ref bottomAvatars);
                    break;
                default:
                    Build(enemySquad, HeroAvatar.HeroState.Prepare, topLineLeft, topLineRight, ref topAvatars);
                    Build(playerSquad, HeroAvatar.HeroState.Prepare, bottomLineLeft, bottomLineRight, ref bottomAvatars);
                    break;
            }
        }
        /// <summary>
        /// Destroys every avatar and drops both lists, so a later Build starts from scratch.
        /// </summary>
        public void Hide()
        {
            if (topAvatars != null)
            {
                for (int i = 0, cnt = topAvatars.Count; i < cnt; ++i)
                {
                    if (topAvatars[i] != null)
                        Destroy(topAvatars[i].gameObject);
                }
                topAvatars = null;
            }

            if (bottomAvatars != null)
            {
                for (int i = 0, cnt = bottomAvatars.Count; i < cnt; ++i)
                {
                    if (bottomAvatars[i] != null)
                        Destroy(bottomAvatars[i].gameObject);
                }
                bottomAvatars = null;
            }
        }

        /// <summary>
        /// Using a bit complex algorithm that allows proper arrangement of
        /// ANY heroes including future ones.
        /// </summary>
        /// <param name="squad">Local.HeroProgress array (may contain nulls)</param>
        /// <param name="state">Final hero state</param>
        /// <param name="left">Left avatar boundary</param>
        /// <param name="right">Right avatar boundary</param>
        /// <param name="avatars">List to build</param>
        private void Build(Local.HeroProgress[] squad, HeroAvatar.HeroState state,
                            Vector2 left, Vector2 right,
                            ref List<HeroAvatar> avatars)
        {
            // Clear resources
            if (avatars != null)
            {
                // Earlier avatars for this line are destroyed before a rebuild.
                foreach (HeroAvatar a in avatars)
                    Destroy(a.gameObject);
                avatars = null;
            }

            // No need to create anything : avatars can' be nulls (if squad size is 0)
            if (squad == null || squad.Length < 1)
            {
                Debug.LogWarning("Build HeroesAvatars failed : squad is null or empty");
                return;
            }

            avatars = new List<HeroAvatar>(squad.Length);

            // Traverse array in reversed way to allow trivial overlapping
            // between heroes
            for (int i = squad.Length - 1; i > -1; --i)
            {
                if (squad[i] == null)
                    continue; //// Skip null heroes

                HeroAvatar avatar = Instantiate(avatarPrefab);
                if (avatar == null)
                {
                    Debug.LogWarning("Build HeroesAvatars failed : Instantiate(avatarPrefab) returns null");
                    continue;
                }

                avatar.transform.SetParent(transform, false);
                avatar.Build(squad[i].Settings, state, squad[i]);

                // Add to all
                avatars.Add(avatar);
            }

            if (avatars.Count < 1)
            {
                Debug.LogWarning("Build HeroesAvatars failed : squad is empty");
                return;
            }


            // Now sort avatars included into collection and arrange them evenly between left and right
            // boundaries

            // Calculate avatar interval relatively to left-right distance.
            // We adjust formula to "4" because it's size of maximum possible squad.
            // If there are less then 5 squad members then we evenly enlarge the interval
            // between avatars but do not exceed the left-right distance
            float distanceBetweenAvatars = avatars.Count <= 1
                ? 0
                : 0.6f 
                    * (1.0f - (4 - avatars.Count) / 4.0f) // will be 1 only for 4 avatars, it's max size for squad now
                    / (avatars.Count - 1);
            // Distance from center will be (avatarsCount - 1) * dist / 2
            // So, position of the middle is
            float leftRightPosition = 0.5f - distanceBetweenAvatars * (avatars.Count - 1) * 0.5f;

            // The list holds squad members in reverse, so walking it backwards puts squad index 0
            // at the left.
            for(int i = avatars.Count - 1; i > -1; --i)
            {
                avatars[i].PositionLocal = left + (right - left) * leftRightPosition;

                // Go right
                leftRightPosition += distanceBetweenAvatars;
            }


            // Check for overlapping
            List<float> offsets = new List<float>(avatars.Count);
            for (int i = 0, cnt = avatars.Count; i < cnt; ++i)
            {
                offsets.Add(0);
            }
            // Up to 10 relaxation passes push each overlapping neighbour pair apart by half the
            // shortfall each, using the heroes' image offsets.
            for (int iter = 0; iter < 10; ++iter)
            {
                for (int idx = 0, cnt = avatars.Count - 1; idx < cnt; ++idx)
                {
                    // Check for overlapping
                    var firstPos = avatars[idx + 1].PositionLocal;
                    float distance = Mathf.Abs(firstPos.x - avatars[idx].PositionLocal.x);
                    float minDistance = avatars[idx].Hero.ImageLeftOffset + avatars[idx + 1].Hero.ImageRightOffset;

                    if (distance < minDistance)
                    {
                        distance = (distance - minDistance) * 0.5f;
                        offsets[idx] -= distance;
                        offsets[idx + 1] += distance;
                    }
                }
                
                for (int i = 0, cnt = avatars.Count; i < cnt; ++i)
                {
                    // Fix offset
                    avatars[i].transform.Translate(offsets[i] * 0.01f, 0f, 0f);
                    offsets[i] = 0;
                }
            }

            // Move avatars to center
            var avatarMid = (Vector2)(avatars[0].PositionLocal + avatars[avatars.Count - 1].PositionLocal) * 0.5f;
            var locMid = (left + right) * 0.5f;
            var diff = locMid - avatarMid;

            for (int i = 0, cnt = avatars.Count; i < cnt; ++i)
            {
                avatars[i].transform.Translate(diff.x * 0.01f, diff.y * 0.01f, 0);
            }
        }
    }
}
