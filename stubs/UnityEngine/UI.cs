// Stand-in for Unity's UI (UnityEngine.UI, CanvasGroup, UnityEngine.EventSystems, SceneManagement):
// the components keep the state that the scripts set; HorizontalLayoutGroup lays its active children out
// in a row by sibling index, a child's width apart, as the layout pass does each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public sealed class Text : Graphic
    {
        public string text;
        public int fontSize = 14;
    }

    public sealed class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;
    }

    public sealed class Button : Selectable
    {
    }

    public sealed class Slider : Selectable
    {
        public float minValue = 0f;
        public float maxValue = 1f;
        float current;

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public sealed class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Vector2 velocity;

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }

    public sealed class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public sealed class HorizontalLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Only the x position is set, starting from the left edge. Padding, spacing, alignment and
        /// child sizing are all left out, though Unity's HorizontalLayoutGroup applies each of
        /// them.
        /// </summary>
        void LateUpdate()
        {
            float x = 0f;
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    RectTransform rect = (RectTransform)child;
                    rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
                    x += rect.sizeDelta.x;
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
    }

    // No UI raycasts are made here: the host delivers button presses and drags itself.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
}
