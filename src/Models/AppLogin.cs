/*
 * Holds an email and password pair for signing in.
 */
namespace DrareVia.Models
{
    public class AppLogin
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
