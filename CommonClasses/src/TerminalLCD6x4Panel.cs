/*
 * Value types describe the state of a four-digit display: each Digit holds a character and a blink
 * flag. Display groups four digits, a MiddlePoint, two indicator dots indexed by PointsEnum and a
 * blinkState flag.
 */
using System;

namespace CommonClasses
{
    /// <summary>
    /// An indicator dot on the panel.
    /// </summary>
    public struct DisplayPoint
    {
        public Boolean isVisible;
        public Boolean blinking;

    

        public DisplayPoint(Boolean isVisible, Boolean blinking)
        {
            this.isVisible = isVisible;
            this.blinking = blinking;
        }
    }
    public struct Digit
    {
        public char digit;
        public Boolean blinking;

        public Digit(char digit, Boolean blinking)
        {
            this.digit = digit;
            this.blinking = blinking;
        }
    }

    public struct Display
    {
        public Digit digit1;
        public Digit digit2;
        public MiddlePoint middlepoint;
        /// <summary>
        /// The constructor fills exactly two entries, indexed by (int)PointsEnum. A Display created
        /// without the constructor has this array null.
        /// </summary>
        public DisplayPoint[] Points;        
        public Digit digit3;
        public Digit digit4;
        /// <summary>
        /// Starts false; it is separate from the blinking flags of each digit and dot.
        /// </summary>
        public bool blinkState;

                

        /// <summary>
        /// Nothing blinks at first, and both dots start hidden.
        /// </summary>
        public Display(char digit1, char digit2, char digit3, char digit4)
        {
            this.digit1 = new Digit(digit1, false);
            this.digit2 = new Digit(digit2, false);            
            this.digit3 = new Digit(digit3, false);
            this.digit4 = new Digit(digit4, false);
            this.middlepoint = new MiddlePoint();
            this.blinkState = false;
            this.Points = new DisplayPoint[2];
            this.Points[(int)PointsEnum.Point1] = new DisplayPoint(false, false);
            this.Points[(int)PointsEnum.Point2] = new DisplayPoint(false, false);
            
    }
    }

    public enum PointsEnum { Point1, Point2 }

}
