/*
 * Shows one PvE instance map. Build replaces each opened battle's placeholder checkpoint with an
 * open or completed prefab, then ZoomIn moves the map panel toward the last opened battle and
 * calls ShowAnimations. When the current battle has just been completed, ShowAnimationsRoutine
 * plays its completion animation and, at the same time, the unlock animation of the next opened
 * battle, with scrolling locked until they finish. Each created checkpoint's button opens a battle
 * info window, and areButtonsEnabled keeps further windows from opening until that one closes.
 */
using Local;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace UI.PvEMap
{
    using BattleInfo = Local.BattleInfo;

    public class PvEMapInstance : MonoBehaviour
    {
        public UnityEngine.Events.UnityAction UIBlocked = () => 
        {
        };
        public UnityEngine.Events.UnityAction UIUnblocked = () => 
        {
        };
        private const float ZOOM_IN_TIME = 1.5f;

        /// <summary>
        /// True from the start of ShowAnimationsRoutine until UnblockUI runs; while it is set,
        /// PrepareClose does nothing.
        /// </summary>
        private bool areAnimationsInProgress = false;
        
        // индекс боя, который нужно открыть, после того, как анимации завершены
        private int battleToOpenIndex = -1;

        // индекс боя, который нужно завершить, до того, как открыть следующий
        private int battleToCompleteIndex = -1;

        private Instance instance = null;
        
        [SerializeField]
        private ScrollRect scrollRect = null;

        // контрольные точки
        [SerializeField]
        private GameObject[] checkPoints = null;
      
        [SerializeField]
        private Checkpoint checkPointCompletedPrefab = null;
        
        [SerializeField]
        private Checkpoint checkPointOpenPrefab = null;
		
		[SerializeField]
        private GameObject openAnimationPrefab = null;
		
        [SerializeField]
        private GameObject completeAnimationPrefab = null;

        private AnimationCurve mapZoomCurve;

        /// <summary>
        /// Cleared while a battle info window is open and by PrepareClose; checkpoint clicks are
        /// ignored while it is false.
        /// </summary>
        private bool areButtonsEnabled = true;
        
        public void Build (Instance instance, AnimationCurve mapZoomCurve)
        {
            if (instance == null)
            {
                Debug.LogError("Build failed : Argument \'instance\' is null");
                return;
            }

            // Each battle index is used directly as an index into checkPoints, so there must be at
            // least as many placeholders as battles.
            if (checkPoints.Length < instance.Count)
            {
                Debug.LogError("Build failed : Not enough GUI controls");
                return;
            }

            this.instance = instance;
            this.mapZoomCurve = mapZoomCurve;

            var currentBattleInfo = InstancesSystem.Instance.CurrentBattleInfo;

            bool firstOpenFound = false;
            
            // Stays 0 when no battle is opened, so ZoomIn then targets the first checkpoint.
            int lastOpenBattleIndex = 0;
            
            // Example: battles 0 and 1 are completed, 1 is current and completed once, and 2 is
            // opened. Battle 0 gets the completed prefab, battle 1 gets the open prefab with
            // battleToCompleteIndex 1, and battle 2 keeps its placeholder with battleToOpenIndex
            // 2; lastOpenBattleIndex ends at 2.
            for (int i = 0, count = instance.Count; i < count; i++)
            {
                BattleInfo info = instance.GetBattleInfo(i);

                if (info == null)
                {
                    // пропущен боевой этап, пропускаем его
                    continue;
                }

                if (!info.IsOpened)
                {
                    // бой еще не открыт, пропускаем
                    continue;
                }
                
                lastOpenBattleIndex = i;
                
                // бой открыт
                if (info.IsCompleted)
                {
                    BattleInfo next = instance.GetBattleInfo(i + 2);

                    // The current battle, if completed fewer than two times, is drawn as open for
                    // now and recorded so that the completion animation can swap in the completed
                    // prefab.
                    if (currentBattleInfo == info && info.NumberOfCompleted < 2)
                    {
                        battleToCompleteIndex = i;
                        firstOpenFound = true;
                        SetBattleState(checkPointOpenPrefab, i, false, info.Title);
                        continue;
                    }

                    // info.IsOpened && info.IsCompleted
                    SetBattleState(checkPointCompletedPrefab, i, false, info.Title);
                    
                    continue;
                }

				// info.IsOpened && !info.IsCompleted 
				if (firstOpenFound)
                {
                    // Only the first opened, uncompleted battle after the current one is deferred;
                    // it keeps its placeholder and is revealed by the unlock animation.
                    battleToOpenIndex = i;
                    firstOpenFound = false;
                }
                else
                {
                    SetBattleState(checkPointOpenPrefab, i, false, info.Title);
                }
            }

            // ShowAnimations is called once the zoom ends, whether the zoom was animated or
            // instant.
            StartCoroutine(ZoomIn(lastOpenBattleIndex, ShowAnimations));
        }

        public void DelayedBuild(Instance instance, AnimationCurve mapZoomCurve)
        {
            StartCoroutine(BuildRoutine(instance, mapZoomCurve));
        }

        public void PrepareClose()
        {
            if (areAnimationsInProgress)
            {
                return;
            }

            // Stops the zoom and any other coroutine of this component, so a pending zoom no
            // longer calls ShowAnimations.
            StopAllCoroutines();
            areButtonsEnabled = false;
        }

        IEnumerator BuildRoutine(Instance instance, AnimationCurve mapZoomCurve)
        {
            yield return null;
            Build(instance, mapZoomCurve);
        }
        
        private void ShowAnimations()
        {
            // No battle was just completed, so nothing is animated and scrolling stays enabled.
            if (battleToCompleteIndex < 0)
            {
                return;
            }
            
            StartCoroutine(ShowAnimationsRoutine());
        }

        private IEnumerator ShowAnimationsRoutine()
        {
            areAnimationsInProgress = true;
            
            scrollRect.horizontal = false;
            scrollRect.vertical = false;
            // Started without waiting. For a valid index, the unlock runs alongside completion and
            // restores scrolling itself about 2.5 s after it starts, later than the completion
            // routine's 1.5 s.
            StartCoroutine(UnlockBattleRoutine(battleToOpenIndex));
            yield return StartCoroutine(CompleteBattleRoutine(battleToCompleteIndex));
            
            // With no battle to unlock, nothing else calls UnblockUI, so it is called here once
            // completion ends.
            if (battleToOpenIndex < 0)
            {
                UnblockUI();
            }
        }

        private IEnumerator UnlockBattleRoutine(int index)
        {
            // An index of -1 means no battle to unlock; nothing is animated and
            // ShowAnimationsRoutine restores scrolling once completion ends.
            if (checkPoints.Length <= index || index < 0)
            {
				// An index past the placeholders has nothing to animate, so scrolling is restored
				// at once.
				if (index >= 0)
				{
					UnblockUI();
				}
                yield break;
            }

            Button button = checkPoints[index].GetComponent<Button>();
            if (button)
            {
                button.enabled = false;
            }

            yield return new WaitForSeconds(0.5f);
            
            GameObject anim = UIHelper.CreateAligned(openAnimationPrefab, checkPoints[index].transform);
            RectTransform rt = anim.transform as RectTransform;
            rt.anchoredPosition = new Vector2(0, 40);

            yield return new WaitForSeconds(1f);

            SetBattleState(checkPointOpenPrefab, index, true, instance.GetBattleInfo(index).Title);
            // SetBattleState has just replaced checkPoints[index] with the new checkpoint, so this
            // tint applies to the new object, not the hidden placeholder.
            checkPoints[index].GetComponent<Image>().color = new Color(1, 1, 1, 0.1f);

            yield return new WaitForSeconds(1f);
            
            UnblockUI();
        }

        private IEnumerator CompleteBattleRoutine(int index)
        {
            Button button = checkPoints[index].GetComponent<Button>();
            if (button)
            {
                button.enabled = false;
            }

            GameObject anim = UIHelper.CreateAligned(completeAnimationPrefab, checkPoints[index].transform);
            RectTransform rt = anim.transform as RectTransform;
            rt.anchoredPosition = new Vector2(-4, 40);

            yield return new WaitForSeconds(0.5f);
            
            SetBattleState(checkPointCompletedPrefab, index, true, instance.GetBattleInfo(index).Title);
            checkPoints[index].GetComponent<Image>().color = new Color(1, 1, 1, 0.1f);

            yield return new WaitForSeconds(1f);
        }
        
        private void UnblockUI()
        {
            areAnimationsInProgress = false;
            
            scrollRect.horizontal = true;
            scrollRect.vertical = true;
        }

        /// <summary>
        /// Заменить контрольную точку одного из состояний
        /// </summary>
        /// <param name="prefab">контрольная точка (эталон)</param>
        /// <param name="idx">индекс контрольной точки</param>
        /// <param name="keepOldObject">нужно сохранить объект</param>
        private void SetBattleState(Checkpoint prefab, int idx, bool keepOldObject, string battleName)
        {           
            // The new checkpoint is aligned to the placeholder first. It is then moved to the
            // placeholder's parent at the same sibling index, so it keeps the placeholder's place
            // in the draw order.
            var checkPoint = UIHelper.CreateAligned<Checkpoint>(prefab, checkPoints[idx].transform);
            if (!checkPoint)
            {
                Debug.LogError("SetBattleState failed: unable to create a checkpoint.");
                return;
            }

            if (checkPoints[idx].transform.position == Vector3.zero)
            {
                Debug.LogError("Checkpoint will not initialize properly; scale = " + checkPoint.transform.localScale);
            }
            
            checkPoint.name += (idx + 1).ToString();
            checkPoint.transform.SetParent(checkPoints[idx].transform.parent);
            checkPoint.transform.SetSiblingIndex(checkPoints[idx].transform.GetSiblingIndex()); 

            // сохраняем старый компонент
            if (keepOldObject)
            {
                // The kept placeholder stays in the hierarchy but stops taking clicks and drawing
                // its image. If it has a Checkpoint, its first child is treated as the icon and
                // hidden, so such a placeholder needs at least one child.
                Button button = checkPoints[idx].GetComponent<Button>();
                if (button != null)
                {
                    button.enabled = false;                   
                }

                checkPoints[idx].GetComponent<Image>().enabled = false;

                var oldCheckPoint = checkPoints[idx].GetComponent<Checkpoint>();
                if (oldCheckPoint)
                {
                    var oldIcon = checkPoints[idx].transform.GetChild(0);
                    if (oldIcon)
                    {
                        oldIcon.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // удаляем из сцены
                Destroy(checkPoints[idx]);
            }
            
            // показываем название боя
            Text title = checkPoint.GetComponent<Checkpoint>().text;
            if (title != null)
            {
                Localization.Localizer.LocalizeAndShow(title, battleName);
            }
            
            // Later calls for this index, such as the second swap made by the animations, align to
            // this new object.
            checkPoints[idx] = checkPoint.gameObject;

            Button btn = checkPoint.GetComponent<Button>();
            btn.Click += () =>
            {
                if (!areButtonsEnabled)
                {
                    Debug.LogWarning("PvEMapInstance: there was a click on a battle but UI is blocked.");
                    return;
                }
                
                try
                {
                    var battleInfoWindow = Instantiate(WindowPrefabs.Instance.battleInfoWindowPrefab);
                    if (battleInfoWindow)
                    {
                        battleInfoWindow.Closed += OnBattleInfoClosed;
                        battleInfoWindow.Show(instance.GetBattleInfo(idx), idx);

                        // Set only once a window exists; the window's Closed event calls
                        // OnBattleInfoClosed to allow clicks again.
                        areButtonsEnabled = false;
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("PvEMapInstance.SetBattleState() failed: " + e.Message);
                }
            };
            
            // Clicks on pixels with alpha below 0.05 miss the checkpoint, so transparent parts of
            // its sprite do not react.
            checkPoint.GetComponent<Image>().eventAlphaThreshold = 0.05f;       
        }

        private IEnumerator ZoomIn(int lastOpenBattleIndex, UnityAction onComplete)
        {
            ScrollRect scrollR = GetComponent<ScrollRect>();
            RectTransform panel = scrollR.content;
                     
            Canvas c = UIHelper.FindParent<Canvas>(gameObject);
            RectTransform canvasRect = c.GetComponent<RectTransform>();
            
            Rect r = canvasRect.rect;
            
            // Scale at which the panel's width fits the canvas; for example, a 1080-wide canvas
            // and a 2160-wide panel give 0.5.
            float initScale = r.width / panel.rect.width;
            Vector3 normalScale = panel.localScale;
            normalScale *= 1.2f;

            int indexLast = lastOpenBattleIndex - 1;
            int indexCurr = lastOpenBattleIndex;

            if (indexLast < 0)
                indexLast = 0;
            
            RectTransform targetCheckPointRt = checkPoints[indexCurr].GetComponent<RectTransform>();
            RectTransform targetLastCheckPointRt = checkPoints[indexLast].GetComponent<RectTransform>();

            // Negated 70/30 blend of the last opened checkpoint and the one before it. Example:
            // checkpoints at (400,100) and (200,0) give (-340,-70), and the next step turns x into
            // -306.
            Vector2 targetPos = -(targetCheckPointRt.anchoredPosition * 0.7f + targetLastCheckPointRt.anchoredPosition * 0.3f);
            Vector2 initialPos = Vector2.zero;

            // 90% horizontal width offset because of edge-crop
            targetPos.x = targetPos.x * 0.9f;

            // Coming from any state other than the hub, the map appears at its final scale and
            // position with no animation.
            if (StateManager.LastState != StateManager.State.Hub)
            {
                initScale = normalScale.x;
                initialPos = targetPos;
            }
            
            panel.anchoredPosition = initialPos;
            panel.localScale = new Vector3(initScale, initScale, 1f);
            
            if (StateManager.LastState == StateManager.State.Hub)
            {
                yield return new WaitForSeconds(0.5f);
            
                float progress = 0f;

                while (progress <= 1f)
                {
                    float t = progress;
                    if (mapZoomCurve != null)
                    {
                        t = mapZoomCurve.Evaluate(t);
                    }
                
                    float scale = initScale + (normalScale.x - initScale) * t;
                    panel.localScale = new Vector3(scale, scale, 1f);
                
                    Vector2 position = Vector2.zero;
                    position.x = initialPos.x + (targetPos.x - initialPos.x) * t;
                    position.y = initialPos.y + (targetPos.y - initialPos.y) * t;
                
                    panel.anchoredPosition = position;
                
                    // Progress grows at twice 1/ZOOM_IN_TIME, so after the 0.5 s wait the zoom
                    // lasts about 0.75 s of scaled time.
                    progress += (Time.deltaTime / ZOOM_IN_TIME) * 2f;
                
                    yield return null;
                }
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

        private Vector2 CalculateNormalizedTarget(Vector3 position, RectTransform canvasRect)
        {
            // Converts a position measured from the canvas centre into fractions of the canvas
            // size; with a width of 1080, x of -540 gives 0 and x of 0 gives 0.5.
            float x = (position.x + canvasRect.rect.width / 2f) / canvasRect.rect.width;
            float y = (position.y + canvasRect.rect.height / 2f) / canvasRect.rect.height;

            return new Vector2(StickToEdge(x, 0f), StickToEdge(y, 0f));
        }

        private float StickToEdge(float x, float threshold)
        {
            // Values below the threshold snap to 0 and values above 1 minus the threshold snap to
            // 1. With threshold 0 this only clamps to 0..1, so 1.15 becomes 1.
            return (x < threshold) ? 0f : (x > 1f - threshold) ? 1f : x;
        }

        private void OnBattleInfoClosed()
        {
            areButtonsEnabled = true;
        }

        private void Start()
        {
            // Passes the map's enclosing canvas to UIHelper.SetCamera once, on start.
            Canvas c = UIHelper.FindParent<Canvas>(gameObject);
            UIHelper.SetCamera(c);
        }
    }
}
