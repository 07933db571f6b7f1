namespace DrareVia.Helpers
{
    /// <summary>
    /// Marks the model of a loading row.
    /// </summary>
    public interface IFlowLoadingModel
    {
    }
}
