// Stands in for Xamarin.Forms.Maps' Map: the pins and the region on show. The phone moves the region
// through SetVisibleRegion; MoveToRegion, like a map renderer, moves it on the UI thread's next turn.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        private static readonly BindablePropertyKey VisibleRegionPropertyKey =
            BindableProperty.CreateReadOnly(nameof(VisibleRegion), typeof(MapSpan), typeof(Map), null);

        public static readonly BindableProperty VisibleRegionProperty = VisibleRegionPropertyKey.BindableProperty;

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion => (MapSpan)this.GetValue(VisibleRegionProperty);

        public bool IsShowingUser
        {
            get => (bool)this.GetValue(IsShowingUserProperty);
            set => this.SetValue(IsShowingUserProperty, value);
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            Device.BeginInvokeOnMainThread(() => this.SetVisibleRegion(mapSpan));
        }

        /// <summary>The region now on show, as the person or a move left it; raises PropertyChanged "VisibleRegion".</summary>
        public void SetVisibleRegion(MapSpan mapSpan)
        {
            this.SetValue(VisibleRegionPropertyKey, mapSpan);
        }
    }
}
