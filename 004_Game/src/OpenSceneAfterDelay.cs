using UnityEngine;
using System.Collections;

public class OpenSceneAfterDelay : MonoBehaviour {
    [SerializeField]
    private int scene;
    [SerializeField]
    private float delay = 5;
	// Use this for initialization
	void Awake () {
	    StartCoroutine(OpenScene(delay, scene));
	}

    private IEnumerator OpenScene(float delay, int scene)
    {
        yield return new WaitForSeconds(delay);
        Application.LoadLevel(scene);
    }
}
