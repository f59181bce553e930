using UnityEngine;

/// <summary>
/// Has no behaviour yet; the end-of-match panels are the other GameUIFinished classes.
/// </summary>
public class GameUIFinishedPanel : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
