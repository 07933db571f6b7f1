/*
 * Brightness control: set by a float factor, reset, or sample.
 */
namespace DrareVia.Services
{
    public interface IBrightnessService
    {
        void SetBrightness(float factor);

        void ResetBrightness();

        void SampleBrightness();
    }
}
