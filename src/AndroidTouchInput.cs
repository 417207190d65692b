namespace Evritra.XR.Core
{
    using UnityEngine;

    /// <summary>
    /// The touch input component on Android. InteractionContext turns it off with the other input
    /// components when the input type changes.
    /// </summary>
    public class AndroidTouchInput : MonoBehaviour
    {
    }
}
