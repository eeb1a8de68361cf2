using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Создает 2 квадрата по бокам экрана для соотношений сторон до 16:9
/// на экранах широкого формата, например 16:10.
/// 
/// Используется Singleton, потому, что создается при загрузке каждой сцены,
/// а нам нужно существовать только 1 раз.
/// 
/// </summary>
public class ScreenSideDecorations : MonoBehaviour
{
    [SerializeField]
    private RectTransform leftSide;
    [SerializeField]
    private RectTransform rightSide;

    void Awake()
    {
        if (instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
        }

        var canvas = GetComponent<Canvas>();
        var canvasScaler = GetComponent<CanvasScaler>();

        var ratioRef = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;
        var ratioCurrent = (float)Screen.width / (float)Screen.height;
        var ratioDelta = Mathf.Abs(ratioCurrent - ratioRef);
        if (ratioDelta < 0.001f)
        {
            // скрываем на 16:9
            GameObject.Destroy(gameObject);
            return;
        }

        // Instantiate prefab creates Canvas without worldCamera, thus RectTransform 
        // has NaN values and is invisible during game launch.
        if (canvas != null && canvas.isRootCanvas && canvas.worldCamera == null)
        {
            canvas.worldCamera = Camera.main;
        }

        var refPointerScalerY = canvasScaler.referenceResolution.y / Screen.height;
        var actualReferenceResolutionX = Mathf.Abs(Screen.width * refPointerScalerY - canvasScaler.referenceResolution.x) * 0.5f;

        var size = new Vector2(actualReferenceResolutionX, canvasScaler.referenceResolution.y);

        leftSide.sizeDelta = size;
        rightSide.sizeDelta = size;
    }
    static ScreenSideDecorations instance = null;
}
