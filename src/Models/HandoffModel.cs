/*
 * Wraps a single code string in a handoff payload.
 */
namespace DrareVia.Models
{
    public class HandoffModel
    {
        public string code { get; set; }
    }
}
