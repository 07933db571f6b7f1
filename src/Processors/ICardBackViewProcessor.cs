/*
 * Extends ICardProcessor with one method taking a set of views and their CardsView.
 */
using System.Collections.Generic;
using DrareVia.Views.Custom;
using Xamarin.Forms;

namespace DrareVia.Processors
{
    public interface ICardBackViewProcessor : ICardProcessor
    {
        void HandleCleanView (IEnumerable<View> views, CardsView cardsView);
    }
}
