/*
 * Makes a trail renderer follow the pointer while the game is in the Playing state. On a new
 * press, the trail is disabled, moved, cleared and re-enabled, so no streak is drawn from where
 * the last stroke ended. While the button is held, the trail only follows. Positions are converted
 * to world space at the camera's near clip plane depth. IsPointerOverUIObject raycasts through the
 * current EventSystem and reports whether any UI element lies under the pointer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour
{
    public TrailRenderer inputTrail;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && GameManager.Instance.currentState == GameState.Playing)
        {
            inputTrail.enabled = false;
            inputTrail.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
            inputTrail.Clear();
            inputTrail.enabled = true;
        }
        else if (Input.GetMouseButton(0) && GameManager.Instance.currentState == GameState.Playing)
        {
            inputTrail.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
        }
    }

    private bool IsPointerOverUIObject()
    {
        // the ray cast appears to require only eventData.position.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
