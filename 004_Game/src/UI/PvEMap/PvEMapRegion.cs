/*
 * Loads a PvE instance's map prefab from Resources by id, places it under instanceMapTransform
 * stretched to fill it, and shows the localized title. The close button calls Close. Close is
 * refused while the map reports its UI blocked; otherwise it tells the map to prepare to close and
 * invokes the Closed subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI.PvEMap
{
    public class PvEMapRegion : MonoBehaviour
    {
        private const string MAP_PREFABS_FORMAT = "instance_map_{0}";
        
        /// <summary>
        /// Starts as an empty delegate, so Close can invoke it even when there are no subscribers.
        /// </summary>
        private UnityAction closeRequested = () => {};
        
        private PvEMapInstance map = null;

        // закрыть карту событий
        [SerializeField]
        private UnityEngine.UI.Button closeButton = null;

        // позиция карты
        [SerializeField]
        private RectTransform instanceMapTransform = null;
        
        [SerializeField]
        private Text title = null;

        public event UnityAction Closed
        {
            add { closeRequested += value; }
            remove { closeRequested -= value; }
        }

        /// <summary>
        /// Выбрать карту событий(map) с типом instanceType
        /// </summary>
        /// <param name="instanceId">Идентификатор карты</param>
        public PvEMapInstance SelectInstanceMap(int instanceId, string mapTitle)
        {
            if (instanceId < 0)
            {
                Debug.LogError("GetInstanceMap failed : Argument 'instanceId' is out of range");
                return null;
            }
         
            // For instanceId 3 the path is instance_map_3. An id with no matching prefab returns
            // null after logging a warning.
            var loadedMapObject = Resources.Load<PvEMapInstance>(string.Format(MAP_PREFABS_FORMAT, instanceId));
            Debug.LogF("Load instance_map_{0}", instanceId);
            
            if (loadedMapObject == null)
            {
                Debug.LogWarning("SelectInstanceMap failed : Could not load a resource for PvE map");
                return null;
            }
            
            map = Instantiate(loadedMapObject);
            if (map == null)
            {
                Debug.LogWarning("SelectInstanceMap failed : Could not create a gameobject with PvEMapInstance component");
                return null;
            }
            
            Localization.Localizer.LocalizeAndShow(title, mapTitle);

            // These handlers flip areButtonsEnabled, which is the flag Close checks.
            map.UIBlocked += OnUIBlocked;
            map.UIUnblocked += OnUIUnblocked;
            
            var rectTransform = map.GetComponent<RectTransform>();
            rectTransform.SetParent(instanceMapTransform);
            // SetParent keeps the world transform by default, which changes the local scale, so
            // the scale is reset to one.
            rectTransform.localScale = Vector3.one;

            // stretch rect transform
            rectTransform.offsetMin = new Vector2(0, 0);
            // With both offsets at zero, the rect matches the area of its anchors.
            rectTransform.offsetMax = new Vector2(0, 0);
            
            return map;
        }

        /// <summary>
        /// Закрыть карту событий
        /// </summary>
        public void Close()
        {
            // Nothing can be closed until SelectInstanceMap has created a map.
            if (!map)
            {
                return;
            }

            if (!areButtonsEnabled)
            {
                Debug.LogWarning("PvEMapRegion: attempting to quit map failed.");
                return;
            }
            
            map.PrepareClose();
            closeRequested();
        }

        void OnUIUnblocked()
        {
            areButtonsEnabled = true;
        }

        void OnUIBlocked()
        {
            areButtonsEnabled = false;
        }
        
        private bool areButtonsEnabled = true;
        
        void Start()
        {
            // обрабатываем закрытие
            closeButton.onClick.AddListener(Close);
        }
    }
}
