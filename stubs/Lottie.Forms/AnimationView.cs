// Stands in for Lottie.Forms' AnimationView: an animation player. Nothing is drawn; with AutoPlay it
// "plays" for a fixed time per run on the UI thread, then raises OnFinishedAnimation.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        private static readonly TimeSpan RunTime = TimeSpan.FromSeconds(1);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), null);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((bool)newValue)
                    {
                        ((AnimationView)bindable).Play();
                    }
                });

        public static readonly BindableProperty RepeatCountProperty =
            BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);

        public event EventHandler OnFinishedAnimation;

        public string Animation
        {
            get => (string)this.GetValue(AnimationProperty);
            set => this.SetValue(AnimationProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)this.GetValue(AutoPlayProperty);
            set => this.SetValue(AutoPlayProperty, value);
        }

        /// <summary>Runs after the first; a negative count repeats for ever.</summary>
        public int RepeatCount
        {
            get => (int)this.GetValue(RepeatCountProperty);
            set => this.SetValue(RepeatCountProperty, value);
        }

        private void Play()
        {
            var runsDone = 1;
            Device.StartTimer(RunTime, () =>
            {
                // The repeat count is read as each run ends, so a value set after AutoPlay still counts.
                if (this.RepeatCount < 0 || runsDone++ <= this.RepeatCount)
                {
                    return true;
                }

                this.OnFinishedAnimation?.Invoke(this, EventArgs.Empty);
                return false;
            });
        }
    }
}
