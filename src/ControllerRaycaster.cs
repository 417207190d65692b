/*
 * Finds what a controller's pointing ray hits on one Canvas and passes the hits to Unity's UI
 * event system. Raycast takes the ray from ControllerModel.Instance, collects one physics hit on
 * the UI and Default layers plus every canvas Graphic the ray crosses, then appends all hits for
 * the caller and writes the nearest one into the pointer event data. Hits are gathered in a static
 * list shared by all instances and cleared after each pass. The projection camera comes from
 * InteractionContext once it reports initialization.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evritra.XR.Core
{
    /// <summary>
    /// Performs raycast with the pointer parameters and manages raycast results.
    /// </summary>
    [DisallowMultipleComponent]
    public class ControllerRaycaster : BaseRaycaster
    {
        protected Canvas _currentCanvas;
        protected Vector2 _lastKnownPosition;
        /// <summary>
        /// Subtracted before the far-plane test, so a graphic up to 0.00001 beyond the far clip
        /// plane still counts as hit.
        /// </summary>
        protected const float _offset = 0.00001f;

        private Camera _eventCamera;
        public override Camera eventCamera
        {
            get
            {
                // Until Initialize assigns the field, every access repeats the tag lookup for the
                // MainCamera object.
                return _eventCamera ?? GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            }
        }

        protected virtual Canvas CurrentCanvas
        {
            get
            {
                // The Canvas is looked up once on this GameObject and cached; without one, Raycast
                // adds nothing.
                if (_currentCanvas == null)
                {
                    _currentCanvas = this.gameObject.GetComponent<Canvas>();
                }

                return _currentCanvas;
            }
        }
        protected override void Start()
        {
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // Polls each frame until InteractionContext reports initialization, so its MainCamera
            // is ready before it is stored.
            yield return new WaitUntil(() =>
            {
                return InteractionContext.InitializeDone;
            });
            _eventCamera = InteractionContext.MainCamera;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Without a canvas or controller, neither the result list nor the event data is
            // touched.
            if (!CurrentCanvas || !ControllerModel.Instance)
            {
                return;
            }


            Ray ray = ControllerModel.Instance.ControllerRay;

            RaycastSelf(CurrentCanvas, eventCamera, ray, ref s_RaycastResults);

            SetNearestRaycast(ref eventData, ref resultAppendList, ref s_RaycastResults);

            // Clearing the shared static list keeps hits from one call out of the next.
            s_RaycastResults.Clear();
        }

        /// <summary>
        /// Sets the nearest raycast result on the event data.
        /// </summary>
        protected virtual void SetNearestRaycast(ref PointerEventData eventData,
            ref List<RaycastResult> resultAppendList,
            ref List<RaycastResult> raycastResults)
        {
            RaycastResult? nearestRaycastResult = null;
            for (int index = 0; index < raycastResults.Count; index++)
            {
                var raycastResult = raycastResults[index];
                // The index is the hit's position in the caller's list, which may already hold
                // results from other raycasters.
                raycastResult.index = resultAppendList.Count;
                // The strict comparison keeps the earlier hit on equal distances, so ties go to
                // the higher depth after the sort.
                if (!nearestRaycastResult.HasValue || raycastResult.distance < nearestRaycastResult.Value.distance)
                {
                    nearestRaycastResult = raycastResult;
                }

                resultAppendList.Add(raycastResult);
            }

            if (nearestRaycastResult.HasValue)
            {
                eventData.position = nearestRaycastResult.Value.screenPosition;
                // Delta is measured from this raycaster's previous nearest hit: last (100, 50) and
                // now (110, 40) give (10, -10); with no hit, position and the stored point stay
                // unchanged.
                eventData.delta = eventData.position - _lastKnownPosition;
                _lastKnownPosition = eventData.position;
                eventData.pointerCurrentRaycast = nearestRaycastResult.Value;
            }
        }

        private void RaycastSelf(Canvas canvas, Camera eventCamera, Ray ray, ref List<RaycastResult> results)
        {
            float hitDistance = eventCamera.farClipPlane;
            IList<Graphic> graphicList = GraphicRegistry.GetGraphicsForCanvas(canvas);

            TryRaycastJsonUI(ref results);

            for (int index = 0; index < graphicList.Count; index++)
            {
                Graphic graphic = graphicList[index];
                if (graphic.depth == -1 || !graphic.raycastTarget)
                {
                    continue;
                }

                Transform graphicTransform = graphic.transform;
                Vector3 transformForward = graphicTransform.forward;
                // Ray-plane intersection using the graphic's forward as plane normal: forward
                // (0,0,1), graphic at z = 5, ray from z = 0 along (0,0,1) gives distance 5.
                float distance = Vector3.Dot(transformForward, graphicTransform.position - ray.origin) / Vector3.Dot(transformForward, ray.direction);
                // A negative distance means the plane lies behind the ray origin.
                if (distance < 0 || distance - _offset > hitDistance)
                {
                    continue;
                }

                Vector3 hitWorldPosition = ray.GetPoint(distance);
                // The hit is projected to screen space because both the rectangle test and
                // Graphic.Raycast work in screen coordinates.
                Vector2 hitScreenPosition = (Vector2)eventCamera.WorldToScreenPoint(hitWorldPosition);
                if (RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, hitScreenPosition,
                    eventCamera) && graphic.Raycast(hitScreenPosition, eventCamera))
                {
                    if (graphic.gameObject != null)
                    {
                        // Graphics on any layer other than UI or Default are ignored.
                        if (graphic.gameObject.layer == LayerMask.NameToLayer("UI") || graphic.gameObject.layer == LayerMask.NameToLayer("Default"))
                        {
                            var item = new RaycastResult()
                            {
                                gameObject = graphic.gameObject,
                                module = this,
                                distance = distance,
                                screenPosition = hitScreenPosition,
                                worldPosition = hitWorldPosition,
                                depth = graphic.depth,
                                sortingLayer = canvas.sortingLayerID,
                                sortingOrder = canvas.sortingOrder
                            };
                            results.Add(item);
                        }
                    }
                }
            }
            // Sorted by depth, highest first; the physics hit joins this order through its own
            // depth value.
            results.Sort((g1, g2) => g2.depth.CompareTo(g1.depth));
        }

        private void TryRaycastJsonUI(ref List<RaycastResult> resultList)
        {
            Ray ray = ControllerModel.Instance.ControllerRay;
            RaycastHit hit;
            // The physics ray is not limited to the camera's far clip plane, unlike the graphic
            // test.
            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("UI", "Default")))
            {
                Vector3 hitWorldPosition = ray.GetPoint(hit.distance);
                Vector2 hitScreenPosition = (Vector2)eventCamera.WorldToScreenPoint(hitWorldPosition);
                // Depth is the hit distance truncated, so a hit at 2.7 gets depth 2 and sorts
                // against graphic depths by that number.
                RaycastResult item = new RaycastResult()
                {
                    gameObject = hit.transform?.gameObject,
                    module = this,
                    distance = hit.distance,
                    screenPosition = hitScreenPosition,
                    worldPosition = hitWorldPosition,
                    depth = (int)hit.distance
                };
                resultList.Add(item);
            }
        }

        static List<RaycastResult> s_RaycastResults = new List<RaycastResult>();
    }
}
