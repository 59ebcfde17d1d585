using System;

namespace CommonClasses
{
    /// <summary>
    /// Marks a panel button class with the button type it stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MyButtonAttribute : Attribute
    {
        public readonly Type ButtonType;

        public MyButtonAttribute(Type buttonType)
        {
            ButtonType = buttonType;
        }
    }
}
