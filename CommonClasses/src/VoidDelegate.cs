namespace CommonClasses
{
    /// <summary>
    /// a void function delegate
    /// </summary>
    public delegate void VoidDelegate();
}
