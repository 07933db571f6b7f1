/*
 * Defines marker models for the empty and loading states of a flow list, both kept whole for the
 * linker by Preserve(AllMembers). It also defines a simple Item with an id, text and description.
 */
using MvvmHelpers;
using DrareVia.Helpers;
using Xamarin.Forms;

namespace DrareVia.Models
{
    [Preserve(AllMembers = true)]
    class FlowEmptyModel : IFlowEmptyModel
    {
        public FlowEmptyModel()
        {
        }
    }

    [Preserve(AllMembers = true)]
    class FlowLoadingModel : IFlowLoadingModel
    {
        public FlowLoadingModel()
        {            
        }
    }

    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
