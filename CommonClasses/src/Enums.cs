namespace CommonClasses
{
    public class Enums
    {
        /// <summary>
        /// Buzzer durations for Beep; Keydown is the short tone of a key press.
        /// </summary>
        public enum Key_Tone
        {
            Keydown = 10
        }
    }
}
