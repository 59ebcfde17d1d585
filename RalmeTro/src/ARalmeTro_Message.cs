namespace RalmeTro
{
    #region ARalmeTro_Message enumerator
    /// <summary>
    /// Numeric values are fixed explicitly at 0 and 1.
    /// </summary>
    public enum Galdevia_Message_Type { configuration = 0, userdefined = 1 }
    #endregion

    #region ARalmeTro_Message abstract class

    // base for any type of message
    public abstract partial class ARalmeTro_Message
	{
	}
	#endregion
}
