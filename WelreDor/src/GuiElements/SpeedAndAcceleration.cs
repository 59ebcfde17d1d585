namespace WelreDor.GuiElements
{
    public class SpeedAndAcceleration : ControlWindow
    {
        private pelroRix.SpeedAndAccelerationControl speedAndAccelerationControl1;

        public SpeedAndAcceleration() : this(new pelroRix.SpeedAndAccelerationControl()) { }

        private SpeedAndAcceleration(pelroRix.SpeedAndAccelerationControl control) : base(control, "Speed")
        {
            speedAndAccelerationControl1 = control;
        }

        /// <summary>
        /// Reads the services and limits again from the device, e.g. after the options changed.
        /// </summary>
        public void reInit()
        {
            speedAndAccelerationControl1.ReInit();
        }
    }
}
