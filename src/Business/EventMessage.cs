/*
 * Wraps one text message, given at construction and settable afterwards.
 */
namespace Client.Business
{
    public class EventMessage
    {
        public string Message { get; set; }
        public EventMessage(string message)
        {
            Message = message;
        }
    }
}
