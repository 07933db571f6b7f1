namespace DrareVia.Helpers
{
    /// <summary>
    /// Marks the model of an empty-list row.
    /// </summary>
    public interface IFlowEmptyModel
    {
    }
}
