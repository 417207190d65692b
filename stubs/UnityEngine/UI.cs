// Stand-in for Unity's UI package: RectTransform, graphics, the graphic raycaster and Button.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A rectangle of sizeDelta centred on the transform, in its local units.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
    }

    public static class RectTransformUtility
    {
        /// <summary>Whether the camera's ray through the screen point crosses the rectangle.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            RayHitsRectangle(rect, cam.ScreenPointToRay(screenPoint), out _);

        /// <summary>Whether the ray crosses the rectangle, and how far along the ray it does.</summary>
        internal static bool RayHitsRectangle(RectTransform rect, Ray ray, out float distance)
        {
            var normal = rect.forward;
            var facing = Vector3.Dot(normal, ray.direction);
            distance = 0;
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            distance = Vector3.Dot(normal, rect.position - ray.origin) / facing;
            var local = rect.InverseTransformPoint(ray.GetPoint(distance));
            return Mathf.Abs(local.x) <= rect.sizeDelta.x * 0.5f && Mathf.Abs(local.y) <= rect.sizeDelta.y * 0.5f;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>The draw order in its canvas, children after parents; -1 when it is not drawn.</summary>
        public int depth => canvas ? GraphicRegistry.GetGraphicsForCanvas(canvas).IndexOf(this) : -1;

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
    }

    public class Image : Graphic { }

    public static class GraphicRegistry
    {
        /// <summary>The active graphics under the canvas, in draw order.</summary>
        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas) =>
            canvas.gameObject.GetComponentsInChildren<Graphic>().Where(g => g.isActiveAndEnabled).ToList();
    }

    /// <summary>Hits the graphics of its canvas under the pointer, through the canvas's camera.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get
            {
                var camera = GetComponent<Canvas>().worldCamera;
                return camera ? camera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var camera = eventCamera;
            if (!canvas || !camera)
            {
                return;
            }
            var ray = camera.ScreenPointToRay(eventData.position);
            foreach (var graphic in GraphicRegistry.GetGraphicsForCanvas(canvas))
            {
                if (!graphic.raycastTarget || !RectTransformUtility.RayHitsRectangle(graphic.rectTransform, ray, out var distance) || !graphic.Raycast(eventData.position, camera))
                {
                    continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    distance = distance,
                    worldPosition = ray.GetPoint(distance),
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = graphic.depth,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder
                });
            }
        }
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }
}
