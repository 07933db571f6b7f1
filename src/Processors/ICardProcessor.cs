namespace DrareVia.Processors
{
    /// <summary>
    /// Base of the card processors; ICardBackViewProcessor adds its step to it.
    /// </summary>
    public interface ICardProcessor
    {
    }
}
