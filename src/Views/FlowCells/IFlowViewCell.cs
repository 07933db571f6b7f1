/*
 * Lets a flow cell run its own handling when tapped.
 */
using DrareVia.Helpers;

namespace DrareVia.Views.FlowCells
{
    [Preserve(AllMembers = true)]
    public interface IFlowViewCell
    {
        void OnTapped();
    }
}
