using System.Drawing;

namespace CommonClasses
{
    //Defines the default position and size of a window if some window has to be restored
    public class DefaultLocationAndSize
    {
        //Stores the default location
        public Point Location;
        //Stores if the form should be maximized when the restore event is fired.
        public bool WasMaximized = false;
        
        public Size Size;

     //Constructor of the class.
        public DefaultLocationAndSize(Point location, Size size, bool wasMaximized)
        {
            // Only copies the values. WasMaximized tells the restoring code to maximize the form
            // instead of applying Location and Size.
            WasMaximized = wasMaximized;
            Location = location;
            Size  = size;
        }
    }
}
