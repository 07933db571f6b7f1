/*
 * Holds the title, body text and image URL for one onboarding entry.
 */
namespace DrareVia.Models
{
    public class OnboardingModel
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string ImageUrl { get; set; }

    }
}
