#pragma warning disable 0219

namespace Rewired.Integration.UnityUI
{
    /// <summary>
    /// Pointer event types
    /// </summary>
    public enum PointerEventType
    {
        /// <summary>
        /// One Mouse Pointer Event.
        /// </summary>
        Mouse,
        /// <summary>
        /// One touch event per finger.
        /// Touch emulation also creates one pointer even per touch.
        /// If multi-touch is disable, touch events are passed to a single <see cref="PointerEventData"/>.
        /// If multi-touch is enabled, each touch event is passed to a different <see cref="PointerEventData"/> with a <see cref="PointerEventData.pointerId"/> equal to the negative of the Rewired joystick id
        /// and all touch events are also passed to a single <see cref="PointerEventData" /> so it can act as a mouse pointer when dragging.
        /// </summary>
        Touch
    }
}
