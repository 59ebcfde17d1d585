using System;

namespace CommonClasses
{
    /// <summary>
    /// Structure to hold/get/set the state of the the middle point (also colon without its decimal point)
    /// </summary>
    public struct MiddlePoint
    {
        /// <summary>
        /// colon and middlePoint are set separately; each has its own blinking flag.
        /// </summary>
        public bool colon;
        public bool middlePoint;
        public Boolean blinkingColon;
        public Boolean blinkingMiddlePoint;
    }
}
