namespace Evritra.XR.Core
{
    using UnityEngine;

    /// <summary>
    /// Works the UI with the mouse: the target under the pointer, pressed with the left button and
    /// clicked on its release.
    /// </summary>
    public class ThinkRealityStandaloneInputModule : PointerInputModuleBase
    {
        public override void Process()
        {
            var target = UpdatePointer(Input.mousePosition).gameObject;

            if (Input.GetMouseButtonDown(0))
            {
                Press(target);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Release(target);
            }
        }
    }
}
