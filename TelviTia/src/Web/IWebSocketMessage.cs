/*
 * Message shape: an action name plus typed data and custom parts, with shorter forms defaulting
 * types to object.
 */
namespace TelviTia.Web
{
    public interface IWebSocketMessage<T, U>
    {
        string action { get; set; }
        T data { get; set; }
        U custom { get; set; }
    }
    public interface IWebSocketMessage<T> : IWebSocketMessage<T, object> { }
    public interface IWebSocketMessage : IWebSocketMessage<object> { }
}
